/*
 * Turns an expression string with brace-delimited function groups into a tree of display blocks,
 * then into nested Xamarin.Forms layouts. The constructor rewrites the string with ParsingExpr and
 * cuts it into top-level pieces with SplitExpr. For each piece it picks a subclass from TypeExpr
 * and passes it the arguments from SplitFunction. Subclasses such as Fraction feed their arguments
 * back into this constructor, so nesting is handled by recursion. GetDisplay walks the same tree,
 * and every CursorBlock gets the one BoxView handed down from the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Limit
{
	class BlockDisplay : BindableObject
	{
		/// <summary>
		/// The caret marker. A piece containing it is shown as a CursorBlock, split around the
		/// BoxView.
		/// </summary>
		protected const string cursor = "|";

		private const char bf = '{';
		private const char ef = '}';
		private const char separg = ',';
		/// <summary>
		/// ParsingExpr turns the outermost braces into # and argument commas at the first depth
		/// into ;, so SplitExpr and SplitFunction can cut the string without touching the commas of
		/// nested groups.
		/// </summary>
		private const char tempseparg = ';';
		private const char templimf = '#';


		/// <summary>
		/// Nested Fraction, Power, Regular and SingleArgFx layouts each apply this Scale, so plain
		/// text inside a fraction renders at 0.85 × 0.85 ≈ 0.72.
		/// </summary>
		protected const double stepScale = 0.85;
		protected const double fontSize = 35;

		public string StrExpr { get; set; }
		public List<BlockDisplay> Blocks{ get; set; }

		protected Xamarin.Forms.Color BgColor => Xamarin.Forms.Color.FromRgba(255, 255, 255, 0);
		protected Xamarin.Forms.Color FontColor => Xamarin.Forms.Color.FromRgba(50, 49, 61, 255);


		public BlockDisplay()
		{
		}

		/// <summary>
		/// An empty list leaves Blocks empty, so GetDisplay returns an empty layout. Only the first
		/// string of the list is read.
		/// </summary>
		public BlockDisplay(List<string> expr, BoxView bvc)
		{
			Blocks = new List<BlockDisplay>();

			if (expr.Count > 0)
			{
				StrExpr = expr[0];


				string parsingexpr = ParsingExpr(StrExpr);
				foreach (string s in SplitExpr(parsingexpr))
				{
					// Empty pieces come from a # at either end of the string or from two groups
					// standing side by side.
					if (s != "")
					{
						List<string> lstr = SplitFunction(s);
						switch (TypeExpr(s))
						{
							case "FRA":
								Blocks.Add(new Fraction(lstr, bvc));
								break;
							case "TEN":
								Blocks.Add(new SingleArgFx(lstr, "*10^(", ")", bvc));
								break;
							case "FAC":
								Blocks.Add(new SingleArgFx(lstr, "(", ")!", bvc));
								break;
							case "SQR":
								Blocks.Add(new SingleArgFx(lstr, "(", ")²", bvc));
								break;
							case "SQT":
								Blocks.Add(new SingleArgFx(lstr, "√(", ")", bvc));
								break;
							case "POW":
								Blocks.Add(new Power(lstr, bvc));
								break;
							case "EXP":
								Blocks.Add(new SingleArgFx(lstr, "exp(", ")", bvc));
								break;
							case "LGN":
								Blocks.Add(new SingleArgFx(lstr, "log(", ")", bvc));
								break;
							case "LOG":
								Blocks.Add(new SingleArgFx(lstr, "log10(", ")", bvc));
								break;
							case "SIN":
								Blocks.Add(new SingleArgFx(lstr, "sin(", ")", bvc));
								break;
							case "COS":
								Blocks.Add(new SingleArgFx(lstr, "cos(", ")", bvc));
								break;
							case "TAN":
								Blocks.Add(new SingleArgFx(lstr, "tan(", ")", bvc));
								break;
							case "ASN":
								Blocks.Add(new SingleArgFx(lstr, "asin(", ")", bvc));
								break;
							case "ACS":
								Blocks.Add(new SingleArgFx(lstr, "acos(", ")", bvc));
								break;
							case "ATN":
								Blocks.Add(new SingleArgFx(lstr, "atan(", ")", bvc));
								break;
							case "SNH":
								Blocks.Add(new SingleArgFx(lstr, "sinh(", ")", bvc));
								break;
							case "CSH":
								Blocks.Add(new SingleArgFx(lstr, "cosh(", ")", bvc));
								break;
							case "TNH":
								Blocks.Add(new SingleArgFx(lstr, "tanh(", ")", bvc));
								break;
							case "ASH":
								Blocks.Add(new SingleArgFx(lstr, "asinh(", ")", bvc));
								break;
							case "ACH":
								Blocks.Add(new SingleArgFx(lstr, "acosh(", ")", bvc));
								break;
							case "ATH":
								Blocks.Add(new SingleArgFx(lstr, "atanh(", ")", bvc));
								break;
							case "|":
								Blocks.Add(new CursorBlock(lstr, bvc));
								break;
							default:
								Blocks.Add(new Regular(lstr));
								break;
						}
					}
				}
			}
		}


		/// <summary>
		/// For example, 2+{FRA,1,{POW,2,3}} becomes 2+#FRA;1;{POW,2,3}#. The outer braces turn into
		/// # and the commas at depth one into ;, while the inner group keeps its braces and commas
		/// for the recursive pass. Unbalanced braces return the input unchanged.
		/// </summary>
		private string ParsingExpr(string expr)
		{
			int gc = 0;
			bool limitm = false;
			string temp = "";

			foreach (char c in expr)
			{
				char ca = c;

				if (c == bf)
				{
					if (gc == 0)
						ca = templimf;
					else
						if (gc == 1)
						limitm = true;
					gc++;
				}
				else
				if (c == ef)
				{
					gc--;
					if (gc == 0)
						ca = templimf;
					else
						if (gc == 1)
						limitm = false;
				}

				// limitm is true while inside a nested group, at depth two or more, where commas
				// are kept as they are.
				if (!limitm && c == separg)//ne pas modifier la ,
					temp += tempseparg;
				else
					temp += ca;

				if (gc < 0)
					return expr;//nok
			}



			if (gc != 0)
				return expr;//nok

			return temp;
		}

		#region simple

		/// <summary>
		/// Returns the function code before the first ;, so FRA;1;2 gives FRA. A piece with no ;
		/// gets the cursor type if it holds the caret, and the plain-text type otherwise.
		/// </summary>
		public string TypeExpr(string expr)
		{
			var params1 = expr.Split(tempseparg);

			if (params1.Count() > 1)
			{
				return params1[0];
			}
			else
			{
				if (params1[0].Contains(cursor))
					return cursor;
				else
					return "";
			}
		}

		/// <summary>
		/// Drops the function code so the list holds only the arguments, as in [1, {POW,2,3}]. A
		/// piece with no ; comes back as a one-item list.
		/// </summary>
		public List<string> SplitFunction(string expr)
		{
			var params1 = expr.Split(tempseparg).ToList();

			if (params1.Count() > 1)
			{
				params1.RemoveAt(0);
			}

			return params1.ToList();
		}

		public List<string> SplitExpr(string expr)
		{
			var params1 = expr.Split(templimf);

			return params1.ToList();
		}

		#endregion

		public virtual StackLayout GetDisplay()
		{
			StackLayout sl = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				BackgroundColor = BgColor,
				Margin = 0,
				Padding = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start
			};

			foreach (var bd in Blocks)
			{
				sl.Children.Add(bd.GetDisplay());
			}

			return sl;
		}

		/// <summary>
		/// An argument left blank is shown as ▯ so that its slot stays visible.
		/// </summary>
		protected string EmptyCharForCase(string test)
		{
			string emptych = "▯";

			if (test == "")
			{
				return emptych;
			}
			return test;
		}

		protected Label NewFormatedLabel()
		{
			return new Label()
			{
				BackgroundColor = BgColor,
				Margin = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				FontFamily = "Courier New",
				FontSize = fontSize,
				TextColor = FontColor,
			};
		}

	}
}
