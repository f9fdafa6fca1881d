/*
 * Checks two parts of Global after starting from the Clear scene. A score table written by
 * WriteScore comes back from ReadScore with the same keys, maximum scores and ranks.
 * SmoothRandom.Get gives one value per moment, and that value moves by small steps as time goes
 * on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GlobalTest {
	[Fact]
	public void ScoreTableWrittenIsReadBack() {
		Game.Start("Clear");
		var table = new Dictionary<int, Global.ScoreData>();
		foreach (int id in new[] { Global.CalcModeId(45, 1, 1), Global.CalcModeId(45, 4, 3) }) {
			table[id] = new Global.ScoreData { modeId = id, maxScore = id % 1000, rank = 2 };
		}
		Global.WriteScore(table);

		Dictionary<int, Global.ScoreData> read;
		Global.ReadScore(out read);
		Assert.Equal(table.Keys, read.Keys);
		foreach (var s in table.Values) {
			Assert.Equal(s.maxScore, read[s.modeId].maxScore);
			Assert.Equal(s.rank, read[s.modeId].rank);
		}
	}

	[Fact]
	public void SmoothRandomChangesSmoothlyWithTime() {
		Game.Start("Clear");
		var values = new List<float>();
		for (int i = 0; i < 200; i++) {
			Host.Step(0.5f);
			// Two calls within the same step must give the same value.
			Assert.Equal(SmoothRandom.Get(2000), SmoothRandom.Get(2000));
			values.Add(SmoothRandom.Get(2000));
		}
		float min = float.MaxValue, max = float.MinValue, step = 0;
		for (int i = 0; i < values.Count; i++) {
			min = Mathf.Min(min, values[i]);
			max = Mathf.Max(max, values[i]);
			if (i > 0) step = Mathf.Max(step, Mathf.Abs(values[i] - values[i - 1]));
		}
		// Over 200 steps of 0.5 s, the values must spread by more than 0.1, and no single step may
		// move by more than a fifth of that spread.
		Assert.True(max - min > 0.1f);
		Assert.True(step < (max - min) / 5);
	}
}
