/*
 * Drives single editor and scene helper components through a few engine frames and checks what
 * they leave in the world: the map radar wired into the race UI, LOD fade widths, buildings turned
 * toward a centre, bushes scattered over a field collider, markers snapped to track waypoints,
 * light poles, UV edits and small audio and physics helpers. Most tests start from Race.Fresh so
 * nothing from an earlier test leaks in, while the radar and car camera tests build the full race
 * scene with Race.Start. A component is usually triggered by setting one of its bool flags and
 * running Frames, and several tests then expect the flag cleared or the component removed.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SmallScene;

public class EditorTests
{
	[Fact]
	public void AddMapRadarToRaceUI()
	{
		var s = Race.Start();
		// Setting addMaptexture starts the work; after three frames the flag is expected back to
		// false with exactly one createTrackMap in the world.
		var m = Add<AddMapTexture>("ed");
		m.addMaptexture = true;
		Frames(3);
		Assert.False(m.addMaptexture);
		Assert.Single(Object.FindObjectsOfType<createTrackMap>());
		var ui = s.uiRoot.transform.Find("inRaceUI");
		var r = ui.Find("mapRadar");
		// The left edge anchors to LastLapBg at offset -110, the right edge sits at -20, the
		// bottom at 0, and the top anchors fully (relative 1) to LapBg.
		AssertNear(new Vector3(-165, 330, 0), r.localPosition);
		var t = r.GetComponent<UITexture>();
		Assert.Same(ui.Find("LastLapBg"), t.leftAnchor.target);
		Assert.Equal(new[] { -110f, -20, 0, 1 }, new[] { t.leftAnchor.absolute, t.rightAnchor.absolute, t.bottomAnchor.absolute, t.topAnchor.relative });
		Assert.Same(ui.Find("LapBg"), t.topAnchor.target);
		var p = r.Find("carMapPoint").GetComponent<UISprite>();
		Assert.Equal(30, p.depth);
		Assert.Equal(new Color(.3294118f, 1, .2352941f), p.color);
		var cam = s.mapCam.GetComponent<Camera>();
		Assert.NotNull(cam.targetTexture);
		Assert.Same(cam.targetTexture, t.mainTexture);
		// The map camera renders into the very texture the radar shows and culls to layer 8 alone,
		// mask 1 << 8 = 256.
		Assert.Equal(1 << 8, cam.cullingMask);
	}

	[Fact]
	public void LodFadeWidth()
	{
		Race.Fresh();
		var g = Node("lod");
		var grp = g.AddComponent<LODGroup>();
		grp.SetLODs(new[] { new LOD(.5f, null), new LOD(.1f, null) });
		var m = g.AddComponent<LODEditorModifier>();
		Frames();
		Assert.Equal(0, grp.GetLODs()[1].fadeTransitionWidth);
		// Once transHeight is 1, only the second LOD's fade width is expected to change, to 0.98;
		// its 0.1 screen height and the first LOD's width stay.
		m.transHeight = 1; Frames();
		var l = grp.GetLODs();
		Assert.Equal(new[] { 0, .98f, .1f }, new[] { l[0].fadeTransitionWidth, l[1].fadeTransitionWidth, l[1].screenRelativeTransitionHeight });
	}

	/// <summary>
	/// Compares forward and up vectors rather than Euler angles, because one rotation can come back
	/// as several different Euler triples.
	/// </summary>
	static void Rot(Vector3 e, Transform t)
	{
		var q = Quaternion.Euler(e);
		AssertNear(q * Vector3.forward, t.rotation * Vector3.forward);
		AssertNear(q * Vector3.up, t.rotation * Vector3.up);
	}

	[Fact]
	public void BuildingsFaceCentreNightMaterial()
	{
		Race.Fresh();
		var m = Add<MakeGameObjectsLookAt>("centre");
		// Only nodes tagged palazzi are expected to turn and rescale; the untagged one keeps the
		// identity rotation.
		Transform P(string n, Vector3 at, string tag = "palazzi")
		{
			var t = Node(n).transform; t.position = at; t.tag = tag;
			return t;
		}
		Transform a = P("Pal01", new Vector3(0, 0, 10)), b = P("Pal04", new Vector3(10, 0, 0)), c = P("Other", Vector3.one, "Untagged");
		Material tex2 = new Material((Shader)null) { name = "Tex_2" }, tex1 = new Material((Shader)null) { name = "Tex_1" };
		m.dubaiNight = new Material((Shader)null);
		MeshRenderer r1 = Add<MeshRenderer>("r1"), r2 = Add<MeshRenderer>("r2");
		r1.sharedMaterial = tex2; r2.sharedMaterial = tex1;
		Frames();
		// Both flags are set in one frame and both are expected cleared; only the material named
		// Tex_2 is swapped for the night material.
		m.done = m.cmat = true; Frames();
		Assert.False(m.done || m.cmat);
		// the footprint stays and the height changes by the offset
		Assert.Equal((1f, 1f), (a.localScale.x, a.localScale.y));
		Assert.InRange(a.localScale.z, .7f, 4);
		// facing the centre: yaw 180 (+180 -> 0) for Pal01, yaw 270 (-90 -> 180) for Pal04
		Rot(new Vector3(-90, 0, 0), a);
		Rot(new Vector3(-90, 180, 0), b);
		Rot(Vector3.zero, c);
		Assert.Same(m.dubaiNight, r1.sharedMaterial);
		Assert.Same(tex1, r2.sharedMaterial);
	}

	/// <summary>
	/// Builds an inactive field whose 10 by 2 by depth box is centred one unit up, so its top is at
	/// y 2, then activates it and returns every object carrying the tag the bushes end with:
	/// riflettenti when reflective, b otherwise.
	/// </summary>
	static GameObject[] Field(int level, bool refl, int gfx, out PopulateField p, int count = 20, float depth = 10)
	{
		Race.Fresh();
		Application.loadedLevel = level;
		PlayerPrefs.SetInt("graphics", gfx);
		var b = Node("Bush"); b.tag = "b"; Resources.Register("b", b);
		var f = Node("F", null, false);
		f.transform.position = Vector3.up;
		f.AddComponent<BoxCollider>().size = new Vector3(10, 2, depth);
		p = f.AddComponent<PopulateField>();
		p.bush = b; p.bushesCount = count; p.isReflective = refl;
		f.SetActive(true);
		return Tagged(refl ? "riflettenti" : "b");
	}

	[Fact]
	public void BushesOnFieldSurface()
	{
		var bs = Field(0, false, 0, out var p);
		Assert.Equal(10, p.bushesCount);
		// the halved count, not a whole 100x100 pass
		Assert.Equal(10, bs.Length);
		Assert.All(bs, g =>
		{
			var t = g.transform;
			// The box top is at y 2, so ordinary bushes are expected 0.4 above it at 2.4, and the
			// field's width of 10 keeps x within -5 to 5.
			Assert.Equal(2.4f, t.position.y, 4);
			Assert.InRange(t.localScale.x, 1, 2);
			Assert.InRange(t.position.x, -5, 5);
		});
		var y = bs[0].transform;
		// Yaw is tied to scale: a bush of scale 1.5 faces (1.5 - 1) * 360 = 180 degrees.
		Assert.Equal((y.localScale.x - 1) * 360, y.eulerAngles.y, 1);
		// a field four times deeper than wide is covered along its whole depth
		bs = Field(0, false, 0, out _, 20000, 40);
		Assert.Equal(10000, bs.Length);
		// Depth 40 centred on z 0 spans -20 to 20, and 20000 halves to 10000 bushes, so the
		// farthest must land in the last unit before 20.
		Assert.InRange(bs.Max(g => g.transform.position.z), 19, 20);
	}

	[Fact]
	public void ReflectiveLevelsAndGraphicsOff()
	{
		var bs = Field(15, true, 0, out _);
		Assert.NotEmpty(bs);
		Assert.All(bs, g =>
		{
			// Reflective bushes on level 15 go to layer 11 and sit 0.4 below the top at 1.6, with
			// a narrower scale range.
			Assert.Equal(11, g.layer);
			Assert.Equal(1.6f, g.transform.position.y, 4);
			Assert.InRange(g.transform.localScale.x, 1, 1.5f);
		});
		// Graphics preference 1 places no bushes, yet the count is still halved from 20 to 10.
		Assert.Empty(Field(0, false, 1, out var p));
		Assert.Equal(10, p.bushesCount);
	}

	/// <summary>
	/// Track(3, 50, 30) gives waypoints at z 0, 50 and 100 with yaw 0, 30 and 60, under TrackCenter
	/// inside IRDSManager.
	/// </summary>
	static Transform Track(int n, float gap, float yaw)
	{
		var c = Node("TrackCenter", Node("IRDSManager"));
		for (int i = 0; i < n; i++)
		{
			var t = Node("W" + i, c).transform;
			t.position = new Vector3(0, 0, gap * i);
			t.eulerAngles = new Vector3(0, yaw * i, 0);
		}
		return c.transform;
	}

	[Fact]
	public void SnapMarkersToWaypoints()
	{
		Race.Fresh();
		Track(3, 50, 30);
		var tr = Node("3DTRACK").transform;
		foreach (var n in new[] { "AlaDeploy", "AlaDetection" }) Resources.Register(n, Node(n));
		var par = Node("P");
		par.transform.localScale = Vector3.one * 2;
		sectorEditorPlacement M(Vector3 at, GameObject p = null)
		{
			var e = Add<sectorEditorPlacement>("m", p);
			e.transform.position = at;
			return e;
		}
		sectorEditorPlacement a = M(new Vector3(3, 0, 48)), b = M(new Vector3(0, 0, 99)), c = M(new Vector3(1, 0, 101), par), d = M(new Vector3(0, 0, 49));
		a.setAndOrient = b.setOnStart = c.setAndOrientDRSDeploy = d.setAndOrientDRSDetect = true;
		Transform[] ts = { a.transform, b.transform, c.transform, d.transform };
		Frames();
		Assert.All(ts, t => Assert.Null(t.GetComponent<sectorEditorPlacement>()));
		// a and d snap to the nearest waypoint at 50, c to 100, while b, set on start, goes to
		// waypoint 0; a, b and c turn 90 past the waypoint yaw (30 + 90 = 120, 0 + 90 = 90, 60 +
		// 90 = 150) and d keeps 30.
		float[] z = { 50, 0, 100, 50 }, yaw = { 120, 90, 150, 30 };
		for (int i = 0; i < 4; i++)
		{
			AssertNear(new Vector3(0, 0, z[i]), ts[i].position);
			Assert.Equal(yaw[i], ts[i].eulerAngles.y, 2);
		}
		Assert.Same(par.transform, ts[2].parent);
		// Under a parent scaled 2, a lossy scale of (2, 18, 30) means the marker's own scale is
		// (1, 9, 15).
		AssertNear(new Vector3(2, 18, 30), ts[2].lossyScale);
		// The spawned prefabs go under 3DTRACK at the same waypoints, turned 180 past the waypoint
		// yaw: 60 + 180 = 240 and 30 + 180 = 210.
		var dep = tr.Find("AlaDeploy(Clone)");
		var det = tr.Find("AlaDetection(Clone)");
		AssertNear(new Vector3(0, 0, 100), dep.position);
		AssertNear(new Vector3(0, 0, 50), det.position);
		Assert.Equal(240, dep.eulerAngles.y, 2);
		Assert.Equal(210, det.eulerAngles.y, 2);
	}

	[Fact]
	public void LightPolesAlongTrack()
	{
		Race.Fresh();
		Resources.Register("LightPole", Node("LightPole"));
		Track(12, 6, 0);
		var t = Add<turnTowardTrack>("tt");
		t.turn = true;
		Frames();
		// every second point, each pole 13 to the side and more than 20 from the point after the last pole
		var ps = Object.FindObjectsOfType<Transform>().Where(x => x.name == "LightPole(Clone)").ToArray();
		Assert.Equal("13 0 0,13 0 24,13 0 48", string.Join(",", ps.Select(x => Floats(x.position.x, x.position.y, x.position.z))));
		Assert.All(ps, x => Assert.Null(x.parent));
		Assert.Null(t.gameObject.GetComponent<turnTowardTrack>());
	}

	[Fact]
	public void UvTools()
	{
		Race.Fresh();
		var g = Node("uv");
		g.transform.position = new Vector3(0, 10, 0);
		// Vertex 4 is moved to x 3 so it shares a spot with vertex 3; alterUVTwo is expected to
		// mark just that spot with one 0.1-scale marker.
		var vs = Enumerable.Range(0, 104).Select(i => new Vector3(i == 4 ? 3 : i, 0, 0)).ToArray();
		var uv = Enumerable.Range(0, 104).Select(i => new Vector2(new[] { .2f, .5f, .8f }[i % 3], i % 2)).ToArray();
		var f = g.AddComponent<MeshFilter>();
		f.sharedMesh = new Mesh { vertices = vs, uv = uv };
		var e = g.AddComponent<uvTwoEdit>();
		Frames();
		e.check = true;
		var log = Log(() => Frames());
		// check logs every UV as its x and y followed by a newline, in vertex order.
		Assert.Equal(string.Concat(uv.Select(u => u.x + " " + u.y + "\n")), log);
		e.initialUVValue = .1f; e.finalUVValue = .9f; e.alterUV = true; Frames();
		// Below 0.5 becomes initialUVValue, above becomes finalUVValue, and exactly 0.5 is left.
		Assert.Equal(uv.Select(u => u.x < .5f ? .1f : u.x > .5f ? .9f : .5f), f.sharedMesh.uv.Select(u => u.x));
		e.resettingUV = true; Frames();
		Assert.Equal(uv, f.sharedMesh.uv);
		e.drawTInfos = true; Frames();
		var tm = Object.FindObjectsOfType<TextMesh>();
		// Only 100 labels appear for the 104 vertices; the one reading 5, 1 sits at (5, 10, 0),
		// the vertex at x 5 raised by the object's height of 10.
		Assert.Equal(100, tm.Length);
		var t5 = tm.Single(x => x.text == "5, 1");
		AssertNear(new Vector3(5, 10, 0), t5.transform.position);
		e.alterUVTwo = true; Frames();
		var mk = Object.FindObjectsOfType<Transform>().Where(x => x.localScale == Vector3.one * .1f).ToArray();
		AssertNear(new Vector3(3, 10, 0), Assert.Single(mk).position);
		// the labels and the marker are destroyed
		e.distruttore = true; Frames();
		Assert.Empty(Object.FindObjectsOfType<TextMesh>());
		// Compared with == rather than Assert.Null because a destroyed engine object is still a
		// reference, and its overloaded equality reports null.
		Assert.True(mk[0] == null);
	}

	[Fact]
	public void SmoothFollowDistanceToCarCamera()
	{
		var c = Race.Start().hud.targetCam;
		Assert.Equal(6f, c.distance);
		c.GetComponent<SmoothFollow>().distance = 3; Frames();
		// The car camera keeps its own distance of 6 even after SmoothFollow's distance changes to
		// 3.
		Assert.Equal(6f, c.distance);
	}

	[Fact]
	public void EngineLayersTuned()
	{
		Race.Fresh();
		var d = Add<audioDebugger>("a");
		AudioClip C() => AudioClip.Create("c", 100, 1, 100, false);
		d.lowClip = C(); d.midClip = C(); d.highClip = C();
		d.lowPitch = .5f; d.lowVol = .2f; d.midPitch = 1; d.midVol = .4f; d.highPitch = 2; d.highVol = .6f;
		Frames(2, 1);
		// Changing midVol after the sources exist is expected to reach the mid source, so volumes
		// read 0.2, 0.9, 0.6 in low, mid, high order.
		d.midVol = .9f; Frames();
		var s = d.GetComponentsInChildren<AudioSource>();
		Assert.Equal(new[] { d.lowClip, d.midClip, d.highClip }, s.Select(x => x.clip));
		Assert.All(s, x => Assert.True(x.isPlaying && x.loop));
		Assert.Equal("0.5 1 2 0.2 0.9 0.6", Floats(s.Select(x => x.pitch).Concat(s.Select(x => x.volume)).ToArray()));
	}

	[Fact]
	public void ScoreboardStartsAsleep()
	{
		Race.Fresh();
		var g = Node("tab", null, false);
		var rb = g.AddComponent<Rigidbody>();
		g.AddComponent<tabelloneSleeps>();
		Assert.False(rb.IsSleeping());
		g.SetActive(true);
		// The body is asleep as soon as the object is activated, with no frame run in between.
		Assert.True(rb.IsSleeping());
	}

	[Fact]
	public void TriggerLogsTag()
	{
		Race.Fresh();
		var t = Node("trig");
		t.AddComponent<BoxCollider>().isTrigger = true;
		t.AddComponent<EVP.SwitchCarTutOne>();
		var car = Node("car");
		car.tag = "Player";
		car.AddComponent<BoxCollider>();
		car.AddComponent<Rigidbody>();
		car.transform.position = Vector3.forward * 5;
		// The car starts 5 units off the trigger and is then moved onto it; the log must hold the
		// tag Player exactly once.
		var log = Log(() =>
		{
			Frames();
			car.transform.position = Vector3.zero;
			Frames(3);
		});
		Assert.Equal("Player", log.Trim());
	}
}
