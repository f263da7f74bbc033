/*
 * Shows a base with its exponent raised to the right, in a two-by-two grid of equal star rows and
 * columns. Base and exponent are each parsed again as a BlockDisplay tree.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Limit
{
	class Power : BlockDisplay
	{
		public BlockDisplay Number { get; set; }
		public BlockDisplay Pow { get; set; }

		public Power(List<string> expr, BoxView bvc)
		{
			List<string> lstr1 = new List<string>();
			List<string> lstr2 = new List<string>();

			// If the exponent argument is missing, the error is logged and Pow is built from an
			// empty list.
			try
			{
				lstr1.Add(EmptyCharForCase(expr[0]));
				lstr2.Add(EmptyCharForCase(expr[1]));
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);
			}

			Number = new BlockDisplay(lstr1, bvc);
			Pow = new BlockDisplay(lstr2, bvc);
		}

		public override StackLayout GetDisplay()
		{
			StackLayout sl = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				Margin = 0,
				Padding = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				BackgroundColor = BgColor
			};

			Grid newgrid = new Grid()
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				Margin = 0,
				Padding = 0,
			};
			newgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			newgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			newgrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			newgrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

			// The base goes in the lower-left cell and the exponent in the upper-right, so the
			// exponent sits above the base's line.
			newgrid.Children.Add(Number.GetDisplay(), 0, 1);
			newgrid.Children.Add(Pow.GetDisplay(), 1, 0);

			// Children[1] is the exponent because it was added second. Halving its Scale on top of
			// this block's 0.85 draws it at 0.425 of the surrounding size.
			newgrid.Children[1].Scale = 0.5;

			sl.Children.Add(newgrid);

			sl.Scale = stepScale;
			return sl;
		}
	}
}
