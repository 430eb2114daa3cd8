/*
 * Hits the first note on time and the second 50 ms late, misses the third, then types a name and
 * checks the score, the combo, the ratings and the result screen's counts. Each count is given
 * with its share of the three notes, so one note gives 33%.
 */
using System.Linq;
using Xunit;

public class PlayTests {
	[Fact]
	public void KeysOnTimeAreRatedAndTheResultScreenCountsThem() {
		Host host = Song.Play("1.0 Q\n2.05 W\n4.5 type Tester", new[] { 1000, 60, 2000, 62, 3000, 64 });

		Assert.Contains(host.lines, l => l.Contains("| 2519 | 1 |") && l.Contains("hq_perfect"));
		Assert.Contains(host.lines, l => l.Contains("| 4682 | 2 |") && l.Contains("hq_great"));
		Assert.Contains(host.lines, l => l.Contains("| 4682 | 0 |") && l.Contains("hq_bad"));
		Assert.StartsWith("4.500 | 4682 | 0 | Tester | Score: 4682 | Max combo: 2 (67%) | 1 (33%) | 1 (33%) | 0 (0%) | 1 (33%) |", host.lines.Last());
	}
}
