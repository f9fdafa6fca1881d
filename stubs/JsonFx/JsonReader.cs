// Replacement of JsonFx's JsonReader: fills the public fields of T from JSON. The parsing is System.Text.Json's.
using System.Text.Json;

namespace JsonFx.Json {
	public class JsonReader {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T Deserialize<T>(string value) {
			return JsonSerializer.Deserialize<T>(value, options);
		}
	}
}
