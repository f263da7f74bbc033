/*
 * Shows a piece of input that holds the caret as two labels with the shared cursor BoxView between
 * them. The answer symbol is displayed as Ans.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Limit
{
	class CursorBlock : BlockDisplay
	{
		public Label Left { get; set; }
		public Label Right { get; set; }

		public BoxView Cursor { get; set; }


		public CursorBlock(List<string> expr, BoxView bvc)
		{
			StrExpr = expr[0];
			StrExpr = StrExpr.Replace("ₔ", "Ans");

			// The text is cut at the caret: the part before goes left and the rest goes right, so
			// 12|3 gives 12 and 3.
			string[] exprsp = StrExpr.Split(cursor);

			Left = NewFormatedLabel();
			Left.Text = exprsp[0];
			Right = NewFormatedLabel();
			Right.Text = exprsp[1];

			Cursor = bvc;
		}

		public override StackLayout GetDisplay()
		{
			StackLayout sl = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				Margin = 0,
				Padding = 0,
				BackgroundColor = BgColor
			};

			sl.Children.Add(Left);
			sl.Children.Add(Cursor);
			sl.Children.Add(Right);
			return sl;
		}
	}
}
