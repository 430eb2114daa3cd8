/*
 * Checks that each note type spawns its own Object_ and Cloud_ clone, which scrolls left, that
 * invisible mode spawns nothing but still judges, that PlayNote works as the keys do, that
 * perfectplay rates every note perfect, and that an AGF track plays other clips and uses the night
 * background. The notes are pairs of milliseconds and key, and each key mod 12 gives its NoteType.
 */
using System;
using System.Linq;
using MIDIRead;
using UnityEngine;
using Xunit;

public class NoteTests {
	[Fact]
	public void NotesSpawnTheirObjectAndCloudAndScrollLeftOutOfTheScene() {
		//A C that has scrolled out by the end, then each of the twelve notes
		int[] notes = new[] { 1000, 60 }.Concat(Enumerable.Range(0, 12).SelectMany(i => new[] { 5000 + 20*i, 60 + i })).ToArray();

		// The keys 60 + i give NoteType i, as 60 mod 12 is 0, so each of the twelve types appears
		// once. The run ends at 3.5 s, one second after its input.
		Song.Play("2.5 T", notes);

		Assert.Equal(Enum.GetNames(typeof(NoteType)).SelectMany(n => new[] { "Object_" + n + "(Clone)", "Cloud_" + n + "(Clone)" }).OrderBy(n => n), Song.Clones());
		// Each clone left at the end must lie between x = 7 and 9.5.
		Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.gameObject.name.EndsWith("(Clone)")), t => Assert.InRange(t.position.x, 7, 9.5f));
	}

	[Fact]
	public void InvisibleNotesSpawnNothingAndAreStillJudged() {
		Host host = Song.Play("1.0 Q", new[] { 1000, 60 }, "invisiblemode=true");

		Assert.Empty(Song.Clones());
		Assert.Equal(Main.HitQuality.perfect, host.main.notesHit[0]);
	}

	[Fact]
	public void PlayNoteHitsEachNoteAsItsKeyAndIsIgnoredBeforeTheStart() {
		string[] names = { "NoteC", "Note8", "NoteD", "Note9", "NoteE", "NoteF", "Note10", "NoteG", "Note11", "NoteA", "Note12", "NoteB" };

		// Note i is at 1000 + 300i ms and its move at 1 + 0.3i s. Decimal keeps each time exact; 1
		// + 0.3*3 prints as 1.9. The move at 0 s comes before the start.
		Host host = Song.Play("0 note NoteC\n" + string.Join("\n", names.Select((name, i) => (1 + 0.3m*i) + " note " + name)), Enumerable.Range(0, 12).SelectMany(i => new[] { 1000 + 300*i, 60 + i }).ToArray());

		Assert.All(host.main.notesHit, hit => Assert.Equal(Main.HitQuality.perfect, hit));
	}

	[Fact]
	public void PerfectplayRatesEveryNotePerfectAndEnergyStopsAt100() {
		// Thirteen notes 200 ms apart from 1 s; i mod 12 makes the thirteenth a C again, at 3.4 s.
		// The name typed at 4.4 s goes to the result screen.
		Host host = Song.Play("4.4 type Tester", Enumerable.Range(0, 13).SelectMany(i => new[] { 1000 + 200*i, 60 + i % 12 }).ToArray(), "perfectplay=true");

		Assert.All(host.main.notesHit, hit => Assert.Equal(Main.HitQuality.perfect, hit));
		Assert.Equal(100, host.main.currentpower);
	}

	[Fact]
	public void AnAgfTrackPlaysAGAndFAtNight() {
		//A, G and F are hit; later C, A and G are only spawned
		Host host = Song.Play("1.0 Y\n1.5 T\n2.0 R", new[] { 1000, 69, 1500, 67, 2000, 65, 8000, 60, 8100, 69, 8200, 67 }, "", "t;Song;t.mid;1;t.wav;;true");

		// The field before last on each printed line is the player's current clip: hits on A, G
		// and F play C, D and E.
		Assert.Equal(new[] { "C", "D", "E" }, new[] { "1.000", "1.500", "2.000" }.Select(time => host.lines.First(l => l.StartsWith(time)).Split(" | ")[^2]));
		Assert.Equal(new[] { "Cloud_A(Clone)", "Cloud_F(Clone)", "Cloud_G(Clone)", "Object_C(Clone)", "Object_D(Clone)", "Object_E(Clone)" }, Song.Clones());
		//The hit F sent its Object_E flying
		Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Single(t => t.gameObject.name == "Object_E(Clone)").position.y > 0);
		Assert.Equal("SkyBG_night", host.main.background.renderer.material.mainTexture.name);
		Assert.Equal(0.25f, Camera.main.backgroundColor.r);
	}
}
