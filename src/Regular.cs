/*
 * Shows plain text as a single label, with the answer symbol displayed as Ans and the block scaled
 * by stepScale.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Limit
{
	class Regular : BlockDisplay
	{
		public Label Lbl { get; set; }


		public Regular(List<string> expr)
		{
			StrExpr = expr[0];
			StrExpr = StrExpr.Replace("ₔ", "Ans");

			Lbl = NewFormatedLabel();
			Lbl.Text = StrExpr;
		}

		public override StackLayout GetDisplay()
		{
			StackLayout sl = new StackLayout()
			{
				Margin = 0,
				Padding = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start
			};

			sl.Children.Add(Lbl);

			sl.Scale = stepScale;
			return sl;
		}
	}
}
