/*
 * Checks the game's parts outside play: the country lookup against a listener from Program.Start
 * and against one that answers 503, the font changer, CountryInfo's code-to-flag map, the Basics
 * and Sequences scripts, and the ad client factory. The lookup tests point http_proxy at their
 * listener before the scene loads and clear it in finally, so no later test sends requests to a
 * stopped listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.telvania;
using GoogleMobileAds;
using GoogleMobileAds.Android;
using GoogleMobileAds.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class OtherTests : SceneTest {
	class Listener : IAdListener {
		public readonly List<string> failures = new List<string>();
		public void FireAdFailedToLoad(string message) { failures.Add(message); }
	}

	/// <summary>
	/// Allows 0.05 units, because positions sampled after whole seconds need not land exactly on
	/// the scripted points.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b) {
		return Vector3.Distance(a, b) < 0.05f;
	}

	// Frames with real time between them, for the HTTP requests to come back, until done.
	static void RunUntil(Func<bool> done, float seconds) {
		// Stops at whichever comes first: done() turning true, or Time.time passing the limit. A
		// timeout is not reported here, so the caller's asserts must catch it.
		for (float end = Time.time + seconds; Time.time < end && !done();) {
			Host.Frame();
			Thread.Sleep(1);
		}
	}

	[Fact]
	public void TheCountryLookupSavesTheCodeAndSetsTheDisplayName() {
		TcpListener server = Program.Start("DE", 0);
		Environment.SetEnvironmentVariable("http_proxy", "http://" + server.LocalEndpoint);
		try {
			LoadPastFirstStart();
			// The lookup is done once no LocationHelper is left; 200 is only the ceiling.
			RunUntil(() => Resources.FindObjectsOfTypeAll<LocationHelper>().Length == 0, 200f);
		} finally {
			server.Stop();
			Environment.SetEnvironmentVariable("http_proxy", null);
		}
		Assert.Equal("DE", PlayerPrefs.GetString("country_code"));
		Assert.Empty(Resources.FindObjectsOfTypeAll<LocationHelper>());
		string name = null;
		// With an empty server for each test, the only score is this player's. Its display name is
		// the saved code followed by the name Sam that LoadPastFirstStart sets.
		PlayfabManager.Instance.GetLeaderboard(false, 10, scores => name = scores[0].DisplayName, null);
		player.Wait(0.1f);
		Assert.Equal("DESam", name);
	}

	[Fact]
	public void AFailingLookupTriesFiveTimesAndSavesNothing() {
		var refusing = new TcpListener(IPAddress.Loopback, 0);
		refusing.Start();
		var tries = new List<float>();
		// Answers each request with 503 and notes its Time.time. Stop in finally makes
		// AcceptTcpClient throw SocketException, which ends the loop; IsBackground keeps the
		// thread from holding the process open.
		new Thread(() => {
			try {
				while (true) {
					using (TcpClient client = refusing.AcceptTcpClient()) {
						client.GetStream().Read(new byte[4096]);
						client.GetStream().Write("HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"u8);
					}
					lock (tries) tries.Add(Time.time);
				}
			} catch (SocketException) {
			}
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://" + refusing.LocalEndpoint);
		try {
			LoadPastFirstStart();
			RunUntil(() => tries.Count == 5, 400f);
			// Waits sixty more seconds, so a sixth try would be counted before the asserts.
			player.Wait(60f);
		} finally {
			refusing.Stop();
			Environment.SetEnvironmentVariable("http_proxy", null);
		}
		// A gap also holds the requests' own time: each is at least its wait.
		Assert.Equal(5, tries.Count);
		// The first retry comes after a short wait and the next three after a longer one. Each
		// range leaves 26 s on top for the request itself: 3 to 29, then 30 to 56.
		Assert.InRange(tries[1] - tries[0], 3f, 29f);
		Assert.All(new[] { 2, 3, 4 }, i => Assert.InRange(tries[i] - tries[i - 1], 30f, 56f));
		Assert.Equal("", PlayerPrefs.GetString("country_code"));
	}

	[Fact]
	public void TheFontChangerGivesTheNewFontToEveryTextOnce() {
		var font = new Font();
		FontChanger changer = null;
		Host.Load(delegate {
			new GameObject("Shown", typeof(Text));
			new GameObject("Hidden", typeof(Text)).SetActive(false);
			new GameObject("Curved", typeof(CurvedTextMe));
			changer = new GameObject("FontChanger").AddComponent<FontChanger>();
			changer.newFont = font;
			changer.apply = changer.shouldApply = true;
		});
		Host.Frame();
		Assert.All(Resources.FindObjectsOfTypeAll<Text>(), text => Assert.Same(font, text.font));
		// The three Text objects are one inactive, one brought by CurvedTextMe, and the plain one.
		Assert.Equal(3, Resources.FindObjectsOfTypeAll<Text>().Length);
		Assert.False(changer.shouldApply);
		// Index 1 is taken to be Hidden, which rests on the order FindObjectsOfTypeAll gives. The
		// next frame shows the changer does not apply again.
		Text hidden = Resources.FindObjectsOfTypeAll<Text>()[1];
		hidden.font = null;
		Host.Frame();
		Assert.Null(hidden.font);
	}

	[Fact]
	public void CountryInfoMapsEachCodeToItsFirstFlagAndLogsARepeatedCode() {
		var logged = new List<string>();
		Application.LogCallback log = (message, stackTrace, type) => logged.Add(message);
		Sprite us = new Sprite(), de = new Sprite();
		CountryInfo info = null;
		Application.logMessageReceived += log;
		Host.Load(delegate {
			info = ScriptableObject.CreateInstance<CountryInfo>();
			info.flag = new[] { us, de, new Sprite(), new Sprite() };
			// The repeated US keeps the first sprite and is logged once. The empty code adds
			// neither an entry nor a log, which leaves two entries.
			info.code = new[] { "US", "DE", "US", "" };
		});
		Application.logMessageReceived -= log;
		Assert.Equal(2, info.countryData.Count);
		Assert.Same(us, info.countryData["US"]);
		Assert.Same(de, info.countryData["DE"]);
		Assert.Equal(new[] { "US" }, logged);
	}

	[Fact]
	public void BasicsMovesBothCubesByTheSameStepAndBackForever() {
		Transform a = null, b = null;
		Host.Load(delegate {
			var basics = new GameObject("Basics").AddComponent<Basics>();
			basics.cubeA = a = new GameObject("CubeA").transform;
			basics.cubeB = b = new GameObject("CubeB").transform;
			b.position = new Vector3(1f, 0f, 0f);
		});
		Host.Run(1f);
		// Both cubes moved by (-2, 2, 0). A second later they are back, and the third second
		// repeats the first.
		Assert.True(Near(new Vector3(-2f, 2f, 0f), a.position) && Near(new Vector3(-1f, 2f, 0f), b.position));
		Host.Run(1f);
		Assert.True(Near(Vector3.zero, a.position) && Near(new Vector3(1f, 0f, 0f), b.position));
		Host.Run(1f);
		Assert.True(Near(new Vector3(-2f, 2f, 0f), a.position));
	}

	[Fact]
	public void SequencesMovesTurnsAndScalesThenFourYoyoLoopsEndAtTheStart() {
		Transform target = null;
		Host.Load(delegate {
			target = new GameObject("Target").transform;
			new GameObject("Sequences").AddComponent<Sequences>().target = target;
		});
		// After one second the target has risen 2 and turned 135 degrees about y. After two it is
		// at (4, 2, 0) with a y scale of 0.2, and six more seconds return it to the start.
		Host.Run(1f);
		Assert.Equal(2f, target.position.y, 2);
		Assert.Equal(135f, target.rotation.eulerAngles.y, 1);
		Host.Run(1f);
		Assert.True(Near(new Vector3(4f, 2f, 0f), target.position));
		Assert.Equal(0.2f, target.localScale.y, 2);
		Host.Run(6f);
		Assert.True(Near(Vector3.zero, target.position) && Near(Vector3.one, target.localScale) && Near(Vector3.zero, target.rotation.eulerAngles));
	}

	[Fact]
	public void TheAdFactoryBuildsAndroidClientsWithTheGivenListener() {
		var listener = new Listener();
		IGoogleMobileAdsBannerClient banner = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(listener);
		IGoogleMobileAdsInterstitialClient interstitial = GoogleMobileAdsClientFactory.GetGoogleMobileAdsInterstitialClient(listener);
		Assert.IsType<AndroidBannerClient>(banner);
		Assert.IsType<AndroidInterstitialClient>(interstitial);
		banner.LoadAd();
		interstitial.LoadAd();
		// Each client's LoadAd reports one failure to the listener, so there are two in all.
		Assert.Equal(2, listener.failures.Count);
	}
}
