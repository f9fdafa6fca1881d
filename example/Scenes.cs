// The scene builders: for each scene name, the objects, components, prefabs and field values that its scene file would hold.
// Scene files are not written; art is a blank placeholder named after its field.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// Each scene name maps to its builder. RegisterPlay adds the five scenes of playing a song.
	/// </summary>
	public static void Register() {
		Host.builders["Title"] = Title;
		Host.builders["Intro"] = Intro;
		Host.builders["MusicSelect"] = MusicSelect;
		Host.builders["Help"] = Help;
		Host.builders["Clear"] = Clear;
		RegisterPlay();
	}

	#region placeholders
	/// <summary>
	/// Placeholders default to 64×64. Their name is all that tells one from another.
	/// </summary>
	static Texture2D Tex(string name, int width = 64, int height = 64) {
		return new Texture2D(width, height) { name = name };
	}
	/// <summary>
	/// The index is appended to the name, so Texs("pages", 3) gives pages0, pages1 and pages2.
	/// </summary>
	static Texture2D[] Texs(string name, int count, int width = 64, int height = 64) {
		var a = new Texture2D[count];
		for (int i = 0; i < count; i++) a[i] = Tex(name + i, width, height);
		return a;
	}
	/// <summary>
	/// Hover and active share one texture named name + ".active". A pressed button differs from an
	/// idle one only by that texture.
	/// </summary>
	static GUIStyle Style(string name, int width = 64, int height = 64) {
		var s = new GUIStyle(name);
		s.normal.background = Tex(name, width, height);
		s.hover.background = s.active.background = Tex(name + ".active", width, height);
		return s;
	}
	/// <summary>
	/// Styles("btns", 2) gives btns0 and btns1, each with its own ".active" texture.
	/// </summary>
	static GUIStyle[] Styles(string name, int count, int width = 64, int height = 64) {
		var a = new GUIStyle[count];
		for (int i = 0; i < count; i++) a[i] = Style(name + i, width, height);
		return a;
	}
	/// <summary>
	/// Every placeholder clip lasts 0.5 s, so an AudioSource playing it without looping stops after
	/// about 30 frames.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name, length = 0.5f }; }
	static Font[] Fonts(string name, int count) {
		var a = new Font[count];
		for (int i = 0; i < count; i++) a[i] = new Font { name = name + i };
		return a;
	}

	static GameObject Go(string name, Transform parent = null) {
		var go = new GameObject(name);
		// Without a parent the object stays at the root.
		if (parent != null) go.transform.parent = parent;
		return go;
	}
	static GameObject Go(string name, Vector3 position, Transform parent = null) {
		GameObject go = Go(name, parent);
		// The position is local, relative to the parent when one is given.
		go.transform.localPosition = position;
		return go;
	}
	static Camera MainCamera(string name, Vector3 position) {
		GameObject go = Go(name, position);
		// The MainCamera tag is what Camera.main looks for.
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}
	static GUITexture GuiTexture(string name, Texture2D texture, float x, float y, Transform parent = null) {
		GameObject go = Go(name, new Vector3(x, y, 0), parent);
		// A zero scale leaves the screen rect as just the pixel inset around the viewport point. A
		// 120×40 texture at (0.5, 0.83) on an 800×480 screen gives x 340, y 378.4, 120 wide and 40
		// high.
		go.transform.localScale = Vector3.zero;
		var g = go.AddComponent<GUITexture>();
		g.texture = texture;
		// The inset centers the texture on the point. Integer division truncates, so a width of 55
		// gives -27.
		g.pixelInset = new Rect(-texture.width / 2, -texture.height / 2, texture.width, texture.height);
		return g;
	}
	// a quad: an object of this scale with a renderer
	static GameObject Mesh(string name, Vector3 position, Vector3 scale, Transform parent = null) {
		GameObject go = Go(name, position, parent);
		go.transform.localScale = scale;
		go.AddComponent<Renderer>();
		return go;
	}

	/// <summary>
	/// Base fills the loading frames and UI sounds that every builder here but Intro and Clear
	/// gives its script.
	/// </summary>
	static void Base(BgBase b) {
		b.texLoadings = Texs("texLoadings", 4, 48, 48);
		b.acUi = Clip("acUi");
		b.acUiBack = Clip("acUiBack");
	}
	#endregion

	/// <summary>
	/// All the Title scene's scripts sit on one object next to its AudioSource.
	/// </summary>
	static void Title() {
		MainCamera("Main Camera", new Vector3(0, 1, -10));
		GameObject go = Go("Title");
		go.AddComponent<AudioSource>();
		go.AddComponent<GooglePlayScript>();
		go.AddComponent<GoogleMobileAdsScript>();
		var t = go.AddComponent<Title>();
		Base(t);
		t.texSplash = Tex("texSplash", 800, 480);
		t.texNetError = Tex("texNetError", 800, 480);
		t.btnClose = Style("btnClose", 80, 40);
		t.pageIndis = Texs("pageIndis", 2, 16, 16);
	}

	static void Intro() {
		MainCamera("Main Camera", new Vector3(0, 1, -10));
		var i = Go("Intro").AddComponent<Intro>();
		i.btns = Styles("btns", 2, 200, 80);
		i.pages = Texs("pages", 3, 800, 480);
		i.pageIndis = Texs("pageIndis", 2, 16, 16);
	}

	static void Help() {
		Camera cam = MainCamera("Main Camera", new Vector3(0, 1, -10));
		cam.gameObject.AddComponent<AudioSource>();
		// Help goes on the camera's own object rather than a separate one.
		var h = cam.gameObject.AddComponent<Help>();
		Base(h);
		h.pages = Texs("pages", 3, 800, 480);
		h.pages_kr = Texs("pages_kr", 3, 800, 480);
		h.pageIndis = Texs("pageIndis", 2, 16, 16);
		h.btnBack = Style("btnBack", 64, 64);
	}

	static void Clear() {
		// Clear gets no fields and no camera.
		Go("Clear").AddComponent<Clear>();
	}

	static void MusicSelect() {
		// The MusicSelect scripts sit on the camera object. ModeBtns and HomePivot are parented to
		// its transform below.
		Camera cam = MainCamera("Main Camera", new Vector3(0, 0.6f, -3.2f));
		GameObject go = cam.gameObject;
		go.AddComponent<AudioSource>();
		go.AddComponent<GooglePlayScript>();
		go.AddComponent<GoogleMobileAdsScript>();
		var m = go.AddComponent<MusicSelect>();
		Base(m);
		m.skin = new GUISkin();
		m.texRanks = Texs("texRanks", 7, 40, 40);
		m.texModes = Texs("texModes", 4, 60, 30);
		m.bgList = Tex("bgList", 700, 480);
		m.label1 = new GUIStyle("label1") { fontSize = 24 };
		m.label2 = new GUIStyle("label2") { fontSize = 20 };
		m.label3 = new GUIStyle("label3") { fontSize = 16 };
		m.labelStar = new GUIStyle("labelStar") { fontSize = 14 };
		m.btnsTop = Styles("btnsTop", 2, 80, 60);
		m.btnLanes = Styles("btnLanes", 4, 150, 80);
		m.btnCates = Styles("btnCates", 2, 100, 40);
		m.btnModes = Styles("btnModes", 3, 100, 40);
		m.lblCoin = new GUIStyle("lblCoin") { fontSize = 16 };
		m.lblValue = new GUIStyle("lblValue") { fontSize = 16 };
		m.lifeBox = Tex("lifeBox");
		m.lifes = Texs("lifes", 3);
		m.lifeTime = new GUIStyle("lifeTime");
		m.texPoint = Tex("texPoint");
		m.texFrames = Texs("texFrames", 2, 64, 64);
		m.texDiffiTitle = Tex("texDiffiTitle");
		m.btnBack = Style("btnBack", 80, 60);
		m.texHome = Tex("texHome", 100, 40);
		m.fonts = Fonts("fonts", 3);
		m.texModeFrame = Tex("texModeFrame");
		m.btnShops = Styles("btnShops", 2, 120, 40);
		m.texLoading = Tex("texLoading", 64, 64);
		m.btnFacebook = Style("btnFacebook");
		m.btnFruitHero = Style("btnFruitHero");
		m.btnMoreGame = Style("btnMoreGame", 60, 60);
		m.btnGooglePlay = Style("btnGooglePlay", 55, 41);
		m.btnGoogleMulti = Style("btnGoogleMulti", 55, 41);
		m.btnItemShop = Style("btnItemShop", 60, 60);
		m.btnItemFullver = Style("btnItemFullver", 60, 60);
		m.btnItemOctopus = Style("btnItemOctopus", 60, 60);
		m.btnItemFullLarge = Style("btnItemFullLarge", 250, 250);
		m.btnList = Style("btnList", 500, 100);
		m.btnListOn = Style("btnListOn", 500, 100);
		m.albumTexture = Tex("albumTexture");
		m.texsCaption = Texs("texsCaption", 2, 200, 40);
		m.btnClose = Style("btnClose", 40, 40);
		m.btnLeft = Style("btnLeft", 40, 40);
		m.btnRight = Style("btnRight", 40, 40);
		m.texCoins = Texs("texCoins", 3);
		m.texCoinsKr = Texs("texCoinsKr", 3);
		m.texCoin = Tex("texCoin");
		m.btnBuy = Style("btnBuy", 100, 40);
		m.btnPlay = Styles("btnPlay", 5, 120, 60);
		m.btnPreplay = Style("btnPreplay", 100, 40);
		m.btnDetails = Styles("btnDetails", 2, 80, 40);
		m.btnSpeed = Styles("btnSpeed", 4, 60, 36);
		m.btnVibrate = Style("btnVibrate", 60, 60);
		m.btnOption = Style("btnOption");
		m.btnSpeedToggle = Styles("btnSpeedToggle", 4, 50, 40);
		m.btnVibrateTitle = Style("btnVibrateTitle", 60, 40);
		m.texSpeed = Tex("texSpeed", 60, 30);

		// The caption starts on the first caption texture. With zero scale it is a 200×40 rect
		// centered at 0.5, 0.93 of the screen.
		m.caption = GuiTexture("Caption", m.texsCaption[0], 0.5f, 0.93f);

		// The dialog, the shop box and the Google Play box are objects of their own, reached only
		// through fields of m.
		m.dialogbox = Dialog();

		// The shop box gets the shared Base fields like the other boxes.
		var shop = Go("ItemShopBox").AddComponent<ItemShopBox>();
		Base(shop);
		shop.texBtn = Tex("texBtn");
		shop.itemList = Style("itemList", 400, 80);
		shop.itemListOff = Style("itemListOff", 400, 80);
		shop.itemBg = Style("itemBg");
		m.shopbox = shop;

		var gpbox = Go("googlePlayBox").AddComponent<googlePlayBox>();
		Base(gpbox);
		GooglePlayBox(gpbox);
		m.gpbox = gpbox;

		Go("IapDelegate").AddComponent<IapDelegate>();

		// the characters turn around "Select", the one chosen in front
		var select = Go("Select", Vector3.zero).AddComponent<CharSelect>();
		// The three characters and their voice clips are kept in parallel arrays, index 0 to 2.
		select.preChars = new Transform[3];
		select.audioClips = new AudioClip[3];
		for (int i = 0; i < 3; i++) {
			GameObject c = Mesh("Char" + (i + 1), Vector3.zero, Vector3.one);
			// The collider, 0.6×1.2×0.6 at unit scale, is what a physics raycast from a tap can
			// hit.
			c.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.6f);
			var anim = c.AddComponent<Animation>();
			// As the first clip added, "select" also becomes anim.clip, so Play() with no name
			// plays it. With its default wrap mode it ends after 1 s.
			anim.AddClip(new AnimationClip { name = "select", length = 1 }, "select");
			// Each character is made a prefab, and CharSelect keeps only its transform as a
			// template.
			Host.MakePrefab(c);
			select.preChars[i] = c.transform;
			select.audioClips[i] = Clip("audioClips" + i);
		}

		// the 3D lane buttons of the list, on the left of the camera
		GameObject modeBtns = Go("ModeBtns", new Vector3(0, -0.6f, 1.6f), cam.transform);
		modeBtns.AddComponent<ModeBtns>();
		for (int i = 0; i < 3; i++) {
			// Buttons are named ModeBtn4 to ModeBtn6, matching mLane 4 to 6. They are stacked at y
			// 0.75, 0.45 and 0.15 and at x 0.42 inside ModeBtns.
			GameObject b = Mesh("ModeBtn" + (i + 4), new Vector3(0.42f, 0.75f - 0.3f * i, 0), new Vector3(0.25f, 0.25f, 0.05f), modeBtns.transform);
			b.AddComponent<BoxCollider>();
			var btn = b.AddComponent<ModeBtn>();
			btn.mLane = i + 4;
			// Texture names follow the button, as in ModeBtn4.texs0 to ModeBtn4.texs2.
			btn.texs = Texs("ModeBtn" + (i + 4) + ".texs", 3);
			btn.cameraToUse = cam;
		}

		// The pivot sits 4.6 units ahead of the camera, and the home button at its center.
		GameObject pivot = Go("HomePivot", new Vector3(0, 0, 4.6f), cam.transform);
		pivot.AddComponent<HomePivot>().cameraToUse = cam;
		GameObject home = Mesh("HomeBtn", Vector3.zero, new Vector3(0.53f, 0.53f, 0.05f), pivot.transform);
		home.AddComponent<BoxCollider>();
		var homeBtn = home.AddComponent<HomeBtn>();
		homeBtn.texs = Texs("HomeBtn.texs", 2);
		homeBtn.cameraToUse = cam;

		// The starting texture has the same name as the first of texs but is a separate object.
		GuiTexture("BackBtn", Tex("BackBtn.texs0", 60, 60), 0.06f, 0.3f).gameObject.AddComponent<BackBtn>().texs = Texs("BackBtn.texs", 2, 60, 60);
		GuiTexture("LaneSelect", Tex("texLanes0", 120, 40), 0.5f, 0.83f).gameObject.AddComponent<LaneSelect>().texLanes = Texs("texLanes", 3, 120, 40);
		// The bubble sits on the bottom edge of the screen, at viewport y 0.
		GuiTexture("Bubble", Tex("Bubble", 32, 32), 0.5f, 0f).gameObject.AddComponent<Bubble>();
	}
}
