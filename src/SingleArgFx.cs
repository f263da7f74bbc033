/*
 * Shows a one-argument function as fixed left and right text around its parsed argument, such as
 * sin( and ) for sine, or ( and )² for a square.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Limit
{
	class SingleArgFx : BlockDisplay
	{
		public BlockDisplay Content { get; set; }

		public string LeftPart { get; set; }
		public string RightPart { get; set; }

		public SingleArgFx(List<string> expr, string leftpart, string rightpart, BoxView bvc)
		{
			List<string> lstr = new List<string>();

			LeftPart = leftpart;
			RightPart = rightpart;

			// If the argument is missing, the error is logged and lstr stays empty, so nothing
			// shows between the two texts.
			try
			{
				lstr.Add(EmptyCharForCase(expr[0]));
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);
			}

			Content = new BlockDisplay(lstr, bvc);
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

			// These labels set only text, size and color, not the font family or margins that
			// NewFormatedLabel gives the argument text.
			sl.Children.Add(new Label()
			{
				Text = LeftPart,
				FontSize = fontSize,
				TextColor = FontColor
			});

			sl.Children.Add(Content.GetDisplay());

			sl.Children.Add(new Label()
			{
				Text = RightPart,
				FontSize = fontSize,
				TextColor = FontColor
			});

			sl.Scale = stepScale;
			return sl;
		}
	}
}
