/*
 * Exercises CalcCore's evaluation of keypad text and its named values, Str's splitting of an
 * expression into math groups, and JsLib, each against a fixed expected string or number.
 */
using Limit;
using Xunit;

namespace Limit.Tests
{
	public class CoreTests
	{
		[Theory]
		[InlineData("12+3×4", "24")]
		[InlineData("{FRA,1,4}", "0.25")]
		[InlineData("{SQR,3}", "9")]
		[InlineData("{POW,2,10}", "1024")]
		[InlineData("{SQT,16}", "4")]
		[InlineData("{FAC,5}", "120")]
		[InlineData("2⋿3", "2000")]
		[InlineData("2+", "")]
		[InlineData("{FRA,,}", "")]
		public void ComputesKeypadText(string raw, string result)
		{
			// An empty string is the expected result where the text cannot be evaluated, as with
			// the dangling operator in "2+" or the fraction with empty parts.
			Assert.Equal(result, new CalcCore().ComputeVar(raw));
		}

		[Fact]
		public void VariablesAndAnswerSlot()
		{
			var core = new CalcCore();
			core.NewVarDefinied("A", "(2)");
			Assert.Equal("4", core.ComputeVar("A×2"));
			// Before anything is stored under ₔ, using it gives an empty result, as the
			// never-defined B does below.
			Assert.Equal("", core.ComputeVar("ₔ+1"));
			core.NewVarDefinied("ₔ", "12");
			Assert.Equal("13", core.ComputeVar("ₔ+1"));
			Assert.Equal("", core.ComputeVar("B+1"));
			// A name defined through itself empties the expression, as an unknown name does.
			core.NewVarDefinied("C", "C+1");
			Assert.Equal("", core.ComputeVar("C×2"));
		}

		[Theory]
		[InlineData("(a+b)×c", "(a+b)", "c")]
		[InlineData("12×3", "12", "3")]
		[InlineData("2+{x}", "2", "{x}")]
		public void MathGroups(string expr, string first, string last)
		{
			Assert.Equal(first, Str.FirstMathGroup(expr));
			Assert.Equal(last, Str.LastMathGroup(expr));
		}

		[Fact]
		public void MathGroupsSplitTermsAndKeepSignedFactors()
		{
			// Terms split at + and - between groups, but a minus right after × or ahead of a term
			// stays with its factor, and parenthesized text is kept whole with its inner minus.
			Assert.Equal(new[] { "2×-3", "(a-b)", "-c" }, Str.GetMathGroups("2×-3+(a-b)-c"));
		}

		[Fact]
		public void JsLibRunsTheEmbeddedScript()
		{
			Assert.Equal(12, JsLib.Run(7, 5));
		}
	}
}
