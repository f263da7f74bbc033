// Stand-in for the mXparser library, which NuGet does not serve here. It reads only what
// CalcCore hands it: numbers (1E+20 too), + - * / ^ = and !, parentheses, the functions that
// ParseFx writes and the constants pi and e. Text it cannot read gives NaN, and nothing here
// throws.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace org.mariuszgromada.math.mxparser
{
	public class Expression
	{
		static readonly Regex Exponent = new Regex(@"\G[eE][+-]?[0-9]+");

		readonly string text;
		int pos;

		public Expression(string expressionString)
		{
			text = expressionString ?? "";
		}

		public bool checkSyntax()
		{
			Read(out bool readable);
			return readable;
		}

		public double calculate()
		{
			return Read(out _);
		}

		double Read(out bool readable)
		{
			pos = 0;
			readable = false;
			try
			{
				double value = Equality();
				if (pos != text.Length)
					return double.NaN;
				readable = true;
				return value;
			}
			catch (FormatException)
			{
				return double.NaN;
			}
		}

		// Lowest precedence: "a=b" gives 1 when both sides are equal, else 0.
		double Equality()
		{
			double left = Sum();
			while (Take('='))
				left = left == Sum() ? 1 : 0;
			return left;
		}

		double Sum()
		{
			double left = Product();
			while (true)
			{
				if (Take('+')) left += Product();
				else if (Take('-')) left -= Product();
				else return left;
			}
		}

		double Product()
		{
			double left = Sign();
			while (true)
			{
				if (Take('*')) left *= Sign();
				else if (Take('/')) left /= Sign();
				else return left;
			}
		}

		// Unary signs bind looser than "^", so "-2^2" gives -4.
		double Sign()
		{
			if (Take('-')) return -Sign();
			if (Take('+')) return Sign();
			return Power();
		}

		// Right-associative: the exponent is read with Sign, which comes back here.
		double Power()
		{
			double b = Factorial();
			if (Take('^'))
				return Math.Pow(b, Sign());
			return b;
		}

		double Factorial()
		{
			double value = Primary();
			while (Take('!'))
			{
				if (value < 0 || value != Math.Floor(value))
					value = double.NaN;
				else
				{
					double f = 1;
					for (double k = 2; k <= value && !double.IsInfinity(f); k++)
						f *= k;
					value = f;
				}
			}
			return value;
		}

		double Primary()
		{
			if (Take('('))
			{
				double inner = Equality();
				if (!Take(')'))
					throw new FormatException("missing )");
				return inner;
			}

			int start = pos;
			if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
			{
				while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
					pos++;
				pos += Exponent.Match(text, pos).Length;
				if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out double number))
					throw new FormatException("bad number");
				return number;
			}

			while (pos < text.Length && char.IsLetterOrDigit(text[pos]) && text[pos] < 128)
				pos++;
			string name = text.Substring(start, pos - start);
			switch (name)
			{
				case "pi": return Math.PI;
				case "e": return Math.E;
				case "": throw new FormatException("missing operand");
			}

			if (!Take('('))
				throw new FormatException("unknown name " + name);
			double arg = Equality();
			if (!Take(')'))
				throw new FormatException("missing )");

			// Only these sixteen functions and the constants pi and e are known to this stub,
			// while mXparser knows many more; any other name ends the read with NaN here.
			switch (name)
			{
				case "sqrt": return Math.Sqrt(arg);
				case "exp": return Math.Exp(arg);
				case "ln": return Math.Log(arg);
				case "log10": return Math.Log10(arg);
				case "sin": return Math.Sin(arg);
				case "cos": return Math.Cos(arg);
				case "tan": return Math.Tan(arg);
				case "asin": return Math.Asin(arg);
				case "acos": return Math.Acos(arg);
				case "atan": return Math.Atan(arg);
				case "sinh": return Math.Sinh(arg);
				case "cosh": return Math.Cosh(arg);
				case "tanh": return Math.Tanh(arg);
				case "asinh": return Math.Asinh(arg);
				case "acosh": return Math.Acosh(arg);
				case "atanh": return Math.Atanh(arg);
			}
			throw new FormatException("unknown function " + name);
		}

		bool Take(char c)
		{
			if (pos < text.Length && text[pos] == c)
			{
				pos++;
				return true;
			}
			return false;
		}
	}
}
