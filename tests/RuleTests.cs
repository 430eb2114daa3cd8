using Xunit;

public class RuleTests {
	//The C key at frame 500 is judged at 8333000 µs: the note's time sets how far off that is
	[Theory]
	[InlineData(8408, Main.HitQuality.good)]	//75 ms early: great starts after that
	[InlineData(8363, Main.HitQuality.great)]	//30 ms early: perfect starts after that
	[InlineData(8303, Main.HitQuality.great)]	//30 ms late: perfect ends before that
	[InlineData(8258, Main.HitQuality.good)]	//75 ms late: great ends before that
	[InlineData(8203, Main.HitQuality.miss)]	//130 ms late: the window ends before that
	public void TheJudgementWindowsAreStrictAtTheirEdges(int noteTime, Main.HitQuality expected) {
		Host host = Song.Play("8.3333 Q", new[] { noteTime, 60 });

		Assert.Equal(expected, host.main.notesHit[0]);
	}

	[Fact]
	public void HitsScoreWithTheComboAndAGoodNeitherRaisesNorResetsIt() {
		//perfect (combo 1), good (combo stays 1), great (combo 2)
		Host host = Song.Play("1.0 Q\n2.1 W\n3.05 E", new[] { 1000, 60, 2000, 62, 3000, 64 });

		Assert.Equal(2519 + 1259 + 2163, host.main.score);
		Assert.Equal(2, host.main.longestcombo);
	}
}
