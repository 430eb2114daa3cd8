/*
 * Plays songs through Song.Play, each note as a pair of milliseconds and key, optionally with a
 * track list, then checks Main's fields, the clones, the audio volumes and the printed lines. The
 * scene is static, so a run whose host is not kept is still inspected through Object and
 * Song.Clones.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	//The music's and the screw track's volumes, after the click's
	static float[] Volumes() {
		// Depends on FindObjectsOfType listing the sources in scene order, so the one skipped is
		// the first found.
		return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Skip(1).Select(source => source.volume).ToArray();
	}

	[Fact]
	public void AMissCostsEnergyAndComboLeavesAGhostAndTurnsToTheScrewTrackUntilTheNextHit() {
		int[] notes = { 1000, 60, 2000, 62, 3000, 64 };
		string tracks = "t;Song;t.mid;1;t.wav;s.wav;false";

		Host host = Song.Play("1.0 Q\n1.5 T", notes, "", tracks);

		Assert.Equal(44, host.main.currentpower);
		Assert.Equal("0", host.main.combocounter.text);
		Assert.Contains("player(Clone)", Song.Clones());
		Assert.Equal(new[] { 0.0f, 100.0f }, Volumes());

		// A second run, read through the static scene; it goes on one second past its last line,
		// 4.2 s, so the one-second ghost is gone.
		Song.Play("1.0 Q\n3.0 E\n3.2 T", notes, "", tracks);

		Assert.DoesNotContain("player(Clone)", Song.Clones());
		Assert.Equal(new[] { 1.0f, 0.0f }, Volumes());
	}

	[Fact]
	public void FiveMissesFromTheStartEndTheGame() {
		Host host = Song.Play("4.5 T", new[] { 1000, 60, 2000, 60, 3000, 60, 4000, 60, 5000, 60 });

		Assert.Contains("| Score: 0 |", host.lines.Last());
		Assert.EndsWith("| wrong | GAME OVER", host.lines.Last());
		Assert.False(((AudioSource)Object.FindObjectsOfType(typeof(AudioSource))[1]).isPlaying);
		//The background stopped at 5.13 s, not at the end of the run
		Assert.InRange(host.main.background.renderer.material.mainTextureOffset.x, 0.51f, 0.52f);
	}

	[Fact]
	public void ReplayAndRestartPlayTheTrackAgainAndStopReturnsToTheMenu() {
		Host host = Song.Play("0.5 click replay\n1.52 Q\n3 click Restart\n3.5 click stop", new[] { 1000, 60 });

		//The note at 1 s after the replay at 0.5 s is hit
		Assert.Contains(host.lines, l => l.Contains("| Score: 2519 |"));
		// The Restart click at 3 s asks for the level Main, which the host rebuilds after that
		// frame, so the new scene's first line comes at frame 181, 3.017 s.
		Assert.StartsWith("3.017 | 0 | 0 | Energy: ", host.lines.Last());
		// Stop asks for another level and the host stops at once: the time stays at 3.5 s instead
		// of reaching 3.5 + 1 = 4.5 s.
		Assert.Equal(3.5f, Time.time);
	}

	[Fact]
	public void TheLastTrackWithTheIdIsPlayedAndAnUnknownIdPlaysNothing() {
		// TrackLoader skips the blank line and "t;Short", which has fewer than seven fields, and
		// the later "t" entry is the one played.
		Host host = Song.Play("0.5 T", new[] { 1000, 60 }, "", "t;First;t.mid;1;t.wav;;false\n\nt;Last;t.mid;1;t.wav;;false\nt;Short");

		Assert.Equal("Last", host.main.songName);

		host = Song.Play("0.5 T", new[] { 1000, 60 }, "", "u;Other;t.mid;1;t.wav;;false");

		// The exception comes from a script and Host.Call prints it; the run goes on without an
		// energy bar.
		Assert.Contains(host.lines, l => l.Contains("Exception"));
		Assert.DoesNotContain(host.lines, l => l.Contains("Energy"));
	}
}
