/*
 * Tests menu, garage and inventory components in small scenes built by hand, each test starting
 * with Race.Fresh and then creating the GameObjects the component under test reads. SmallScene
 * wraps node and component creation, advances frames through EngineLoop and captures console
 * output, while private helpers assemble the graphics-quality menu, the garage Statistics screen
 * and the time-attack handler. Most tests seed PlayerPrefs or static fields, run frames so the
 * components react, then compare labels, colours, slider values and saved preferences with fixed
 * numbers. Static state such as GooglePlayManager.signedIn and UIItemSlot.draggedItem is restored
 * in finally blocks, so a failing test does not leak it into later ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IRDS.UI;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static SmallScene;
using ButtonState = UIButtonColor.State;
using Slot = InvBaseItem.Slot;

static class SmallScene
{
	/// <summary>
	/// Takes the name first and the parent second, the reverse of RaceScene.Node, so tests can omit
	/// the parent for root objects; a defaults to an active node.
	/// </summary>
	public static GameObject Node(string n, GameObject p = null, bool a = true) => RaceScene.Node(p, n, a);
	public static T Add<T>(string n, GameObject p = null) where T : Component => RaceScene.Add<T>(p, n);
	/// <summary>
	/// Steps the engine n times with a step of s each (one 0.1 step by default); n &lt;= 0 runs
	/// nothing.
	/// </summary>
	public static void Frames(int n = 1, float s = .1f) { while (n-- > 0) EngineLoop.RunFrame(s); }
	/// <summary>
	/// Unity's Vector3 == compares within a small tolerance, so positions computed through parent
	/// scale still pass; the message shows both vectors on failure.
	/// </summary>
	public static void AssertNear(Vector3 e, Vector3 a) => Assert.True(e == a, e + " != " + a);
	/// <summary>
	/// Formats with invariant culture and at most three decimals, so 0.7680001 prints as 0.768 and
	/// 1.0 as 1, which keeps slider assertions stable as strings.
	/// </summary>
	public static string Floats(params float[] a) => string.Join(" ", a.Select(x => x.ToString("0.###", CultureInfo.InvariantCulture)));
	public static string Log(Action a)
	{
		// Both stdout and stderr go into the same writer, so messages logged on either stream show
		// up in the returned text.
		var o = Console.Out; var e = Console.Error; var w = new StringWriter(); Console.SetOut(w); Console.SetError(w);
		// The original writers are restored in finally, so a throwing action cannot leave console
		// output redirected for later tests.
		try { a(); } finally { Console.SetOut(o); Console.SetError(e); }
		return w.ToString();
	}
	public static GameObject[] Tagged(string t) => GameObject.FindGameObjectsWithTag(t);
}

public class ScreenTests
{
	[Fact]
	public void NeedleRotation()
	{
		Race.Fresh();
		var t = Node("n").transform;
		t.localEulerAngles = new Vector3(10, 20, 0);
		IRDSUIUtility.UpdateRotation(t, 30, 120, 30, 150);
		AssertNear(new Vector3(10, 20, 60), t.localEulerAngles);
	}

	[Fact]
	public void TouchSectorForwardsDownUpDrag()
	{
		Race.Fresh();
		var h = Node("t").AddComponent<IRDSUITouchSectorEventHandler>();
		var got = "";
		h.delegates = new();
		// Each listener appends its letter, so the string records which entries fired and in what
		// order; two PointerDown entries check that every matching entry runs, in list order.
		foreach (var (id, s) in new[] { (EventTriggerType.PointerDown, "d"), (EventTriggerType.Drag, "g"), (EventTriggerType.PointerUp, "u"), (EventTriggerType.PointerDown, "D"), (EventTriggerType.PointerClick, "c") })
		{
			var e = new IRDSUITouchSectorEventHandler.Entry();
			// The click entry keeps the default eventID, so none of the three calls below fires
			// it.
			if (s != "c") e.eventID = id;
			e.callback.AddListener(p => got += s);
			h.delegates.Add(e);
		}
		var p = new PointerEventData();
		h.OnPointerUp(p); h.OnDrag(p); h.OnPointerDown(p);
		// Up fires u, Drag fires g, and Down fires both d and D, giving ugdD.
		Assert.Equal("ugdD", got);
	}

	static HandleGraphicsQuality Gfx()
	{
		// The node starts inactive so the three buttons are assigned before activation runs the
		// component's startup code.
		var g = Node("q", null, false);
		var q = g.AddComponent<HandleGraphicsQuality>();
		q.lowBut = Add<UIButton>("l"); q.midBut = Add<UIButton>("m"); q.hiBut = Add<UIButton>("h");
		g.SetActive(true);
		return q;
	}

	static void Gfx(HandleGraphicsQuality q, int lvl, int fps, int on)
	{
		Assert.Equal(lvl, QualitySettings.GetQualityLevel());
		Assert.Equal(fps, Application.targetFrameRate);
		Assert.Equal(on - 1, PlayerPrefs.GetInt("GraphicsLevel", 9));
		// Only the selected button is in the Normal state; the other two are not.
		Assert.Equal(new[] { on == 0, on == 1, on == 2 }, new[] { q.lowBut, q.midBut, q.hiBut }.Select(b => b.state == ButtonState.Normal));
	}

	[Fact]
	public void GraphicsQualityButtons()
	{
		Race.Fresh();
		var q = Gfx();
		// Low gives quality 2 at 30 fps, mid 4 at 30 fps, high 5 at 60 fps.
		q.onSetLow(); Gfx(q, 2, 30, 0);
		q.onSetMid(); Gfx(q, 4, 30, 1);
		q.onSetHigh(); Gfx(q, 5, 60, 2);
	}

	[Fact]
	public void SavedLevelReappliedByAwake()
	{
		Race.Fresh();
		PlayerPrefs.SetInt("GraphicsLevel", 1);
		QualitySettings.SetQualityLevel(0); Application.targetFrameRate = -1;
		// A stored level of 1 is reapplied on activation as the high setting: quality 5, 60 fps.
		Gfx(Gfx(), 5, 60, 2);
		PlayerPrefs.SetInt("GraphicsLevel", 7);
		// An out-of-range stored level of 7 leaves the quality level at 0.
		QualitySettings.SetQualityLevel(0);
		var q = Gfx();
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		// FixedUpdate shows state 0 on the mid button
		Frames();
		Assert.Equal(new[] { false, true, false }, new[] { q.lowBut, q.midBut, q.hiBut }.Select(b => b.state == ButtonState.Normal));
	}

	static Statistics Garage(int car, int cls)
	{
		Race.Fresh();
		// The badge, label, bar sliders and tagged button are the objects the Statistics fields
		// are later read back through.
		Add<UISprite>("CarClassBadge"); Add<UILabel>("CarClassLabel");
		// The single tagged button at x = 10 is the template that opening the colour picker lays
		// out copies from.
		var b = Node("Btn"); b.tag = "colorButton"; b.transform.localPosition = new Vector3(10, 5, 0); Add<UISprite>("Bg", b);
		foreach (var n in "MaxTopSpeed TopSpeed UpgradeTopSpeed MaxAcceleration Acceleration UpgradeAcceleration MaxNitro Nitro UpgradeNitro".Split(' '))
			Add<UISlider>(n + "Background");
		var s = Add<Statistics>("Car");
		s.carNo = car; s.carClass = cls;
		s.maxMaxSpeed = 360; s.actualMaxSpeed = 200; s.maxAcceleration = 5000; s.actualAcceleration = 2500; s.maxNitro = 5000; s.actualNitro = 1000;
		// The price arrays only need lengths (4, 5, 4); every price is zero.
		s.upgradeSpeedPrices = new int[4]; s.upgradeAccePrices = new int[5]; s.upgradeNitroPrices = new int[4];
		s.LiveryMat = new Material((Shader)null); s.StripesMat = new Material((Shader)null);
		s.paints = new[] { new Color(.8117647f, 0, 0), new Color(.1294118f, .5f, .5f), new Color(.09019608f, 0, 0), new Color(.5f, 0, 0) };
		return s;
	}

	[Fact]
	public void GarageLiveryClassUpgradesColours()
	{
		var s = Garage(11, 3);
		PlayerPrefsX.SetFloatArray("11col", new[] { .8117647f, .2f, .3f, 1 });
		PlayerPrefsX.SetIntArray("11up", new[] { 3, 1, 2 });
		Frames();
		Assert.Equal(new Color(.8117647f, .2f, .3f, 1), s.LiveryMat.color);
		// With the saved red livery the stripes turn dark grey.
		Assert.Equal(new Color(.1764706f, .1764706f, .1764706f, 1), s.StripesMat.color);
		// Class 3 shows the label Y with a purple badge; class 0 shows B.
		Assert.Equal("Y", s.carClassLabel.text);
		Assert.Equal(new Color(178f / 255, 0, 196f / 255), s.carClassBadge.color);
		// saved levels 3,1,2: two speed steps of 0.1, none for acceleration, one nitro step of 0.2
		Assert.Equal("0.9 0.7 0.5 1 0.5 0.5 1 0.4 0.2", Floats(s.maxSpeedBar.value, s.currentSpeed.value, s.upgradeSpeed.value, s.maxAcceBar.value, s.currentAcce.value, s.upgradeAcce.value, s.maxNitroBar.value, s.currentNitro.value, s.upgradeNitro.value));
		// Raises acceleration from saved level 1 to 2, moving its bar from 0.5 to 0.6 and storing
		// the new level in 11up.
		s.improveAcceleration();
		Assert.Equal("0.6", Floats(s.currentAcce.value));
		Assert.Equal(new[] { 3, 2, 2 }, PlayerPrefsX.GetIntArray("11up"));
		s.onOpenColorButtons();
		var bs = Tagged("colorButton");
		// Copies are spaced 120 apart from the template's x of 10: 10, 130, 250, 370.
		Assert.Equal("10 130 250 370", Floats(bs.Select(b => b.transform.localPosition.x).ToArray()));
		Assert.Equal(s.paints, bs.Select(b => b.GetComponentInChildren<UISprite>().color));
		s.onChangeColor(1);
		Assert.Equal(s.paints[1], s.LiveryMat.color);
		// The chosen colour is saved as RGBA in 11col, so the next frame's load restores it.
		Assert.Equal(new[] { .1294118f, .5f, .5f, 1 }, PlayerPrefsX.GetFloatArray("11col"));
		// Changing to the teal paint switches the stripes to a light grey.
		Assert.Equal(new Color(.8823529f, .87058824f, .87058824f, 1), s.StripesMat.color);
		s.onCloseColor(); Frames();
		// Closing removes the copies and leaves only the template.
		Assert.Single(Tagged("colorButton"));
		// reopening the picker puts the buttons back in the same places
		s.onOpenColorButtons();
		Assert.Equal("10 130 250 370", Floats(Tagged("colorButton").Select(b => b.transform.localPosition.x).ToArray()));
	}

	[Fact]
	public void NoSavesFirstUpgradeAndCar12Stripes()
	{
		var s = Garage(12, 0);
		s.maxAcceleration = 4000; s.actualAcceleration = 3800;
		Frames();
		// With no saved colour the livery is white.
		Assert.Equal(Color.white, s.LiveryMat.color);
		Assert.Equal("B", s.carClassLabel.text);
		s.improveSpeed();
		Assert.Equal("0.6", Floats(s.currentSpeed.value));
		// Without a saved 12up, one speed purchase stores levels 2, 1, 1.
		Assert.Equal(new[] { 2, 1, 1 }, PlayerPrefsX.GetIntArray("12up"));
		// near its own maximum the car's bar sits under the max bar (0.8) and an upgrade raises it
		s.improveAcceleration();
		Assert.Equal("0.768", Floats(s.currentAcce.value));
		// a second purchase goes one more step, where reopening at level 3 puts the bar (0.7, as above)
		s.improveSpeed();
		Assert.Equal("0.7", Floats(s.currentSpeed.value));
		s.onChangeColor(2);
		var c = new Color(.8666667f, .8666667f, .8666667f, 1);
		Assert.Equal(c, s.StripesMat.color);
		s.onChangeColor(3);
		Assert.Equal(c, s.StripesMat.color);
		// Car 5 keeps white stripes for the same paint that gives car 12 light grey ones.
		s = Garage(5, 0); Frames();
		s.onChangeColor(2);
		Assert.Equal(Color.white, s.StripesMat.color);
	}

	[Fact]
	public void TrackLengthAndLapRecord()
	{
		Race.Fresh();
		// Only track 2 has a saved lap, 83.5 s, shown as 01:23:500; track 0 shows the dashed
		// placeholder.
		PlayerPrefs.SetFloat("2lap", 83.5f);
		var ls = new[] { 2, 0 }.Select(n =>
		{
			var g = Node("t" + n);
			for (int i = 0; i < 3; i++) Add<UILabel>("c" + i, g);
			g.AddComponent<trackno>().tno = n;
			// The third child label is the one the track info is written to.
			return g.transform.GetChild(2).GetComponent<UILabel>();
		}).ToArray();
		Frames();
		Assert.Equal("Length: 5412 m\nLap Record: 01:23:500", ls[0].text);
		Assert.Equal("Length: 5278 m\nLap Record: --:--.---", ls[1].text);
	}

	static timeAttackHandler TimeAttack()
	{
		Race.Fresh();
		MenuUIAnimator.trackNumber = 0;
		var b = MenuUIAnimator.leaderboardsSt[0];
		var gm = Singleton<GooglePlayManager>.Instance;
		// Scores are in milliseconds: 81000 shows as 01:21:000 and 90250 as 01:30:250.
		gm.AddScore(b, new GooglePlayerTemplate("a", "Ann"), 81000);
		gm.AddScore(b, new GooglePlayerTemplate("b", "Bob"), 90250);
		// The player's saved 83.5 s lap falls between the two scores, giving rank 2.
		PlayerPrefs.SetFloat("0lap", 83.5f);
		var h = Add<timeAttackHandler>("h");
		UILabel L() => Add<UILabel>("l");
		h.gpTitle = L(); h.myRank = L(); h.myBestLap = L(); h.myName = L();
		h.classifTimes = Enumerable.Range(0, 9).Select(i => L()).ToArray();
		h.classifAliases = Enumerable.Range(0, 9).Select(i => L()).ToArray();
		return h;
	}

	/// <summary>
	/// Joins time and alias for the first four rows; an empty row still adds a comma, so three
	/// entries and one blank end in a trailing comma.
	/// </summary>
	static string Rows(timeAttackHandler h) => string.Join(",", h.classifTimes.Zip(h.classifAliases, (t, a) => t.text + a.text).Take(4));

	[Fact]
	public void TimeAttackResults()
	{
		var h = TimeAttack();
		var t = Node("3DTRACK");
		Frames();
		Assert.Equal("Time Attack results- Australian GP", h.gpTitle.text);
		Assert.Equal(new[] { "2", "Player", "01:23:500" }, new[] { h.myRank.text, h.myName.text, h.myBestLap.text });
		Assert.Equal("01:21:000Ann,01:23:500Player,01:30:250Bob,", Rows(h));
		h.GoToMenu(); Frames();
		Assert.Equal("MainMenu", MenuUIAnimator.sceneToLoad);
		Assert.Equal("loadingScene", SceneManager.GetActiveScene().name);
		// Unity's == reports destroyed objects as null, so this checks that leaving the results
		// screen destroyed the track object.
		Assert.True(t == null);
	}

	[Fact]
	public void LeaderboardDisconnected()
	{
		var h = TimeAttack();
		GooglePlayManager.signedIn = false;
		// signedIn is static, so it is restored even if a frame throws.
		try { Frames(); } finally { GooglePlayManager.signedIn = true; }
		Assert.Equal(new[] { "NA", "Disconnected", "--:--.--" }, new[] { h.myRank.text, h.myName.text, h.myBestLap.text });
		// Disconnected leaves all four rows empty.
		Assert.Equal(",,,", Rows(h));
	}

	[Fact]
	public void LiteLockUntilUnlock()
	{
		Race.Fresh();
		var w = new[] { "a", "b" }.Select(n => { var g = Node(n); g.AddComponent<UISprite>(); g.AddComponent<BoxCollider>(); return g; }).ToArray();
		var l = Add<liteVersionLocker>("lock");
		l.lockedInHere = w; l.leaderboardButton = Node("lb"); l.unlockButton = Node("un");
		void Is(float a, bool on)
		{
			Assert.All(w, g => Assert.Equal(a, g.GetComponent<UIWidget>().alpha));
			Assert.All(w, g => Assert.Equal(on, g.GetComponent<BoxCollider>().enabled));
			Assert.Equal(on, l.leaderboardButton.activeSelf);
		}
		Frames(3);
		// Locked widgets are dimmed to 0.6 alpha with their colliders and the leaderboard button
		// disabled.
		Is(.6f, false);
		Assert.True(l.unlockButton.activeSelf);
		l.UnlockTheGame(); Frames(3);
		Is(1, true);
		Assert.False(l.unlockButton.activeSelf);
		// A new copy of the locker dims and disables the widgets again.
		UnityEngine.Object.Instantiate(l.gameObject); Frames();
		Is(.6f, false);
	}

	/// <summary>
	/// Equal minimum and maximum levels make every created item level 4.
	/// </summary>
	static InvBaseItem Item(Slot s, GameObject m = null) => new InvBaseItem { slot = s, minItemLevel = 4, maxItemLevel = 4, attachment = m };

	[Fact]
	public void EquipItemsById()
	{
		Race.Fresh();
		var db = Add<InvDatabase>("db");
		db.items.AddRange(new[] { Item(Slot.Shield), Item(Slot.Weapon) });
		var hero = Node("hero");
		var e = hero.AddComponent<EquipItems>();
		// ID 1 resolves to the weapon at index 1 of the two-item database; 7 resolves to nothing
		// and is logged.
		e.itemIDs = new[] { 1, 7 };
		var none = Add<EquipItems>("none");
		var log = Log(() => Frames());
		var it = hero.GetComponent<InvEquipment>().GetItem(Slot.Weapon);
		Assert.Same(db.items[1], it.baseItem);
		Assert.Equal(4, it.itemLevel);
		Assert.Null(hero.GetComponent<InvEquipment>().GetItem(Slot.Shield));
		Assert.Contains("Can't resolve the item ID of 7", log);
		// EquipItems removes itself after running; on an object with no IDs it adds no
		// InvEquipment either.
		Assert.Null(hero.GetComponent<EquipItems>());
		Assert.Null(none.gameObject.GetComponent<EquipItems>());
		Assert.Null(none.gameObject.GetComponent<InvEquipment>());
	}

	[Fact]
	public void EquipRandomItemOnClick()
	{
		Race.Fresh();
		Add<InvDatabase>("db").items.Add(Item(Slot.Weapon));
		var eq = Add<InvEquipment>("hero");
		var r = Add<EquipRandomItem>("btn");
		r.equipment = eq;
		Frames();
		r.SendMessage("OnClick");
		var it = eq.GetItem(Slot.Weapon);
		// With one item in the database, the random pick is always index 0.
		Assert.Equal(0, it.baseItemID);
		Assert.Equal(4, it.itemLevel);
	}

	[Fact]
	public void AttachItemModel()
	{
		Race.Fresh();
		// Registers each model under its name so equipping an item can load its attachment.
		GameObject M(string n) { var m = Node(n); Resources.Register(n, m); return m; }
		var hero = Node("hero");
		hero.transform.position = new Vector3(1, 2, 3);
		hero.transform.localScale = Vector3.one * 2;
		var ap = Add<InvAttachmentPoint>("hand", hero);
		ap.slot = Slot.Weapon;
		ap.transform.localPosition = Vector3.up;
		var eq = hero.AddComponent<InvEquipment>();
		InvBaseItem sword = Item(Slot.Weapon, M("Sword")), axe = Item(Slot.Weapon, M("Axe"));
		eq.Equip(new InvGameItem(0, sword));
		var c = ap.transform.GetChild(0);
		Assert.Equal("Sword(Clone)", c.name);
		// The hand sits one unit up in local space; the hero's scale of 2 doubles that, so from
		// (1, 2, 3) the model lands at (1, 4, 3).
		AssertNear(new Vector3(1, 4, 3), c.position);
		// The clone's own scale stays 1 under the scaled parent.
		AssertNear(Vector3.one, c.localScale);
		eq.Equip(new InvGameItem(0, sword)); Frames();
		// Equipping an item with the same base again keeps the existing model instead of replacing
		// it.
		Assert.Same(c, ap.transform.GetChild(0));
		eq.Equip(new InvGameItem(1, axe)); Frames();
		Assert.Equal("Axe(Clone)", ap.transform.GetChild(0).name);
		Assert.Equal(1, ap.transform.childCount);
		eq.Replace(Slot.Weapon, null); Frames();
		Assert.Equal(0, ap.transform.childCount);
	}

	[Fact]
	public void SlotsPickUpAndDrop()
	{
		Race.Fresh();
		// draggedItem is static, so it is cleared both before and after the test.
		UIItemSlot.draggedItem = null;
		var eq = Add<InvEquipment>("hero");
		var st = Add<UIItemStorage>("bag");
		var es = Add<UIEquipmentSlot>("es"); es.equipment = eq; es.slot = Slot.Weapon;
		var ss = Add<UIStorageSlot>("ss"); ss.storage = st; ss.slot = 1;
		var none = Add<UIStorageSlot>("none");
		var sword = new InvGameItem(0, Item(Slot.Weapon));
		st.Replace(1, sword);
		try
		{
			ss.SendMessage("OnClick");
			Assert.Same(sword, UIItemSlot.draggedItem);
			Assert.Null(st.GetItem(1));
			// A storage slot with no storage leaves the dragged item unchanged.
			none.SendMessage("OnClick");
			Assert.Same(sword, UIItemSlot.draggedItem);
			// Dropping on the equipment slot equips the dragged sword and clears the drag.
			es.SendMessage("OnDrop", ss.gameObject);
			Assert.Same(sword, eq.GetItem(Slot.Weapon));
			Assert.Null(UIItemSlot.draggedItem);
			es.SendMessage("OnClick");
			Assert.Same(sword, UIItemSlot.draggedItem);
			Assert.Null(eq.GetItem(Slot.Weapon));
		}
		finally { UIItemSlot.draggedItem = null; }
	}
}
