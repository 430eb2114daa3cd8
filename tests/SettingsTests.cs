using UnityEngine;
using Xunit;

public class SettingsTests {
	[Fact]
	public void ConfigLinesAreReadAsLoadSettingSays() {
		Host host = Song.Play("0.5 W", new[] { 1000, 60 }, "//perfectplay=true\ninvisiblemode\ngodmode=Y\ncloudsonly=1\neverybodyjump=TRUE");

		//everybodyjump: the D key takes the C pose
		Assert.Contains(host.lines, l => l.StartsWith("0.500") && l.Contains("| C |"));
		//godmode: the miss is only recorded; the commented perfectplay did not hit the note
		Assert.Equal(Main.HitQuality.miss, host.main.notesHit[0]);
		Assert.Equal(50, host.main.currentpower);
		//cloudsonly, and invisiblemode without "=" is skipped
		Assert.Equal(new[] { "Cloud_C(Clone)" }, Song.Clones());
	}

	[Theory]
	[InlineData("latency=200000", "1.2")]
	[InlineData("latency=abc", "1.36")]
	public void ASetLatencyOrElseTheDeviceTableDelaysTheJudgement(string config, string keyTime) {
		string model = SystemInfo.deviceModel;
		SystemInfo.deviceModel = "HTC HTC Desire";
		try {
			Host host = Song.Play(keyTime + " Q", new[] { 1000, 60 }, config);

			Assert.Equal(Main.HitQuality.perfect, host.main.notesHit[0]);
		}
		finally {
			SystemInfo.deviceModel = model;
		}
	}
}
