using System.Linq;
using Xunit;

public class EnergyBarTests {
	[Fact]
	public void TheBarAtTheStartMatchesTheSameEnergyAfterAGoodHitAndAMissTakesFiveMarks() {
		Host host = Song.Play("1.1 Q\n2.5 W", new[] { 1000, 60, 2000, 62 });

		// The first line with each name: the start, the good hit and the miss.
		Assert.Equal(new[] { 25, 25, 20 }, new[] { "Running", "hq_good", "hq_bad" }.Select(shown => Marks(host.lines.First(l => l.Contains(shown)))));
	}

	[Fact]
	public void TheFpsCounterSettingShowsTheFramesASecondInTheBar() {
		Host host = Song.Play("1.0 Q", new[] { 1000, 60 }, "fpscounter=true");

		Assert.Contains(host.lines, l => l.Contains("| FPS: "));
	}

	static int Marks(string line) {
		return line.Split(" | ").First(shown => shown.StartsWith("Energy: ")).Count(c => c == 'I');
	}
}
