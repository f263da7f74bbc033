using System.Collections.Generic;
using System.Globalization;
using Android;
using Xamarin.Forms;
using Xunit;

namespace Limit.Tests
{
	// The app started as the device starts it, through MainActivity, and used through its screen.
	public class DeviceTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts from a freshly launched
		/// app.
		/// </summary>
		readonly StandInDevice device = StandInDevice.Launch();

		string Run(params string[] lines)
		{
			// Starting from Draw lets Run with no lines return the current screen; otherwise only
			// the last command's screen is returned.
			string screen = device.Draw();
			foreach (string line in lines)
				screen = device.Run(line);
			return screen;
		}

		[Fact]
		public void StartsWithOneEmptyRowAndTheScientificKeys()
		{
			// An empty row draws as just the cursor followed by an empty result line.
			Assert.StartsWith("0:\n|\n\nkeys: ▯² ℯ⬞ sin ▯! x π √▯", device.Draw());
		}

		[Fact]
		public void KeysComputeTheRow()
		{
			Assert.StartsWith("0:\n12+3×4|\n24\n", Run("tap 1 2 + 3 × 4"));
			// An unfinished expression leaves the result line empty and draws its row with a
			// background colour.
			Assert.Contains("1:\n2+|{#19FF0000}\n\n", Run("tap ↲ 2 +"));
		}

		[Fact]
		public void FunctionKeysTakeTheGroupBeforeTheCursor()
		{
			Assert.StartsWith("0:\n(12|)/(▯){#19FF0000}\n\n", Run("tap 1 2 ▯∕▯"));
			// Each ↲ opens a new row, so each function key is tried on its own row and the final
			// screen holds seven rows, 0 to 6.
			string screen = Run("tap > 4", "tap ↲ 3 ▯²", "tap ↲ 1 6 √▯", "tap ↲ 2 ▯⬞ > 1 0",
				"tap ↲ 1 log", "tap ↲ 0 sin", "tap ↲ 5 ▯!");
			Assert.StartsWith("0:\n(12)/(4|)\n3\n1:\n(3|)²\n9\n2:\n√(16|)\n4\n3:\n2^(10|)\n1024\n"
				+ "4:\nlog(1|)\n0\n5:\nsin(0|)\n0\n6:\n(5|)!\n120\n", screen);
		}

		[Fact]
		public void CursorStepsOverFunctionsAndDelRemovesThem()
		{
			Assert.StartsWith("0:\n|√(▯){#19FF0000}\n", Run("tap √▯ <"));
			Assert.StartsWith("0:\n√(|){#19FF0000}\n", Run("tap >"));
			Assert.StartsWith("0:\n√(9)|\n3\n", Run("tap 9 >"));
			Assert.StartsWith("0:\n|\n\n", Run("tap del"));
			Assert.StartsWith("0:\n|\n\n", Run("tap 1 + 2 clr"));
		}

		[Fact]
		public void EnterOpensARowAndKeepsTheAnswer()
		{
			Assert.StartsWith("0:\n12|\n12\n1:\nAns+1|\n13\nkeys:", Run("tap 1 2 ↲ Ans + 1"));
			// A second ↲ on the empty row just opened adds no further row.
			Assert.DoesNotContain("3:", Run("tap ↲ ↲"));
			// An answer written with an exponent is read back as a number.
			Assert.Contains("3:\nAns÷4|\n2.5E+19\n", Run("tap 1 0 ▯⬞ > 2 0 ↲ Ans ÷ 4"));
		}

		[Fact]
		public void AnswerKeepsItsDecimalPointUnderADecimalCommaCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under fr-FR the decimal separator is a comma; the answer must still show as 0.25 and
			// read back so that Ans×4 gives 1.
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				Assert.StartsWith("0:\n1÷4|\n0.25\n1:\nAns×4|\n1\n", Run("tap 1 ÷ 4 ↲ Ans × 4"));
			}
			finally
			{
				// Puts back the earlier culture so later tests on this thread do not run under
				// fr-FR.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void QwertyAndScientificSwapTheUpperKeys()
		{
			Assert.Contains("keys: Q W E R T Y", Run("tap QWERTY"));
			Assert.Contains("keys: ▯² ℯ⬞ sin", Run("tap Scientific"));
		}

		[Fact]
		public void NamedRowIsUsedByLaterRows()
		{
			// After the := steps the row shows its name entry [a] ahead of the expression, and its
			// value stays 12.
			Assert.StartsWith("0:\n[a]{#1900FF00}<:=>12|\n12\n", Run("tap 1 2", "hold 0 :=", "type 0 a", "tap :="));
			Assert.Contains("1:\nA|\n12\n", Run("tap ↲ QWERTY A"));
			// A name that no row holds leaves the result empty.
			Assert.Contains("1:\nB|{#19FF0000}\n\n", Run("tap clr B"));
			// The name goes to the row whose name entry it is, not to the row being edited.
			Assert.Contains("2:\nB|\n12\n", Run("hold 0 :=", "row 1", "type 0 b", "done 0", "tap ↲ B"));
		}

		[Fact]
		public void TappedRowTakesTheKeys()
		{
			// Tapping row 0 sends the keys there, so 4 is added after 12 while row 1 keeps 3.
			Assert.StartsWith("0:\n124|\n124\n1:\n3|\n3\n", Run("tap 1 2 ↲ 3", "row 0", "tap 4"));
		}

		[Fact]
		public void DeleteRemovesTheRowAndTheKeysGoOn()
		{
			// Deleting a row moves the rows below it up, and the keys go on to the current row.
			Assert.StartsWith("0:\n3|\n3\n1:\n|\n\nkeys:", Run("tap 1 2 ↲ 3 ↲", "hold 0 Delete"));
			Assert.StartsWith("0:\n37|\n37\nkeys:", Run("hold 1 Delete", "tap 7"));
			// Deleting the only row leaves one empty row that takes the next key.
			Assert.StartsWith("0:\n5|\n5\nkeys:", Run("hold 0 Delete", "tap 5"));
		}

		[Fact]
		public void CopyActionsReachTheClipboard()
		{
			// Off a device, Xamarin.Essentials' clipboard throws; on one it copies.
			Assert.StartsWith("app error: NotImplementedInReferenceAssemblyException", Run("tap 1 2", "hold 0 Copy expr"));
			Assert.StartsWith("app error: NotImplementedInReferenceAssemblyException", Run("hold 0 Copy result"));
		}

		[Fact]
		public void TappingTheEmptyCurrentRowKeepsIt()
		{
			// Tapping the empty new row keeps it, and the 4 goes into it.
			Assert.StartsWith("0:\n12|\n12\n1:\n4|\n4\nkeys:", Run("tap 1 2 ↲", "row 1", "tap 4"));
		}

		[Fact]
		public void EnterTwiceKeepsTheAnswer()
		{
			Assert.Contains("1:\nAns+1|\n13\n", Run("tap 1 2 ↲ ↲ Ans + 1"));
		}

		[Fact]
		public void BlockDisplayBuildsBlocksFromTheBraces()
		{
			// Built straight from text, without the device: braced groups become blocks, nested
			// braces become blocks inside them, and "|" becomes a cursor block.
			var display = new BlockDisplay(new List<string> { "2+{FRA,1,{SQR,3}}|" }, new BoxView());
			Assert.Collection(display.Blocks, b => Assert.IsType<Regular>(b),
				b => Assert.IsType<SingleArgFx>(Assert.IsType<Fraction>(b).Bottom.Blocks[0]),
				b => Assert.IsType<CursorBlock>(b));
			// Text with an unclosed brace gives a single Regular block.
			Assert.IsType<Regular>(Assert.Single(new BlockDisplay(new List<string> { "2+{FRA,1" }, new BoxView()).Blocks));
		}
	}
}
