/*
 * Shows a two-argument group as a numerator stacked over a black bar 4 units high, over a
 * denominator. Each argument is parsed again as its own BlockDisplay tree.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Limit
{
	class Fraction : BlockDisplay
	{
		public BlockDisplay Top { get; set; }
		public BlockDisplay Bottom { get; set; }


		public Fraction(List<string> expr, BoxView bvc)
		{
			List<string> lstr1 = new List<string>();
			List<string> lstr2 = new List<string>();

			// If the second argument is missing, the index error is logged and lstr2 stays empty,
			// so the denominator shows nothing.
			try
			{
				lstr1.Add(EmptyCharForCase(expr[0]));
				lstr2.Add(EmptyCharForCase(expr[1]));
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);
			}

			Top = new BlockDisplay(lstr1, bvc);
			Bottom = new BlockDisplay(lstr2, bvc);
		}

		public override StackLayout GetDisplay()
		{
			StackLayout sl = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Margin = 0,
				Padding = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				BackgroundColor = BgColor
			};

			BoxView line = new BoxView() { HeightRequest = 4, BackgroundColor = Xamarin.Forms.Color.FromRgb(0, 0, 0) };
			sl.Children.Add(Top.GetDisplay());
			sl.Children.Add(line);
			sl.Children.Add(Bottom.GetDisplay());

			sl.Scale = stepScale;
			return sl;
		}
	}
}
