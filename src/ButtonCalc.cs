/*
 * Pairs a Xamarin.Forms button with the text it adds to the expression, which can differ from its
 * visible label. The constructor taking only a string and a style uses one string for both.
 */
using Xamarin.Forms;

namespace Limit
{
	class ButtonCalc
	{
		public Button Button { get; set; }
		public string ExprContent { get; }

		public ButtonCalc(string exprcontent, string text, Style style) //bouttons pour saisi de l'expression
		{
			ExprContent = exprcontent;
			Button = new Button()
			{
				Style = style,
				Text = text,
			};
		}

		public ButtonCalc(string expr, Style style) //bouttons pour saisi de l'expression
		{
			ExprContent = expr;
			Button = new Button()
			{
				Style = style,
				Text = expr,
			};
		}

		public ButtonCalc(string exprcontent, string text)
		{
			ExprContent = exprcontent;
			Button = new Button()
			{
				Text = text,
			};
		}
	}
}
