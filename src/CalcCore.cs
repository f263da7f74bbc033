/*
 * Evaluates calculator input with the mxparser library. ParseForXcas first maps display symbols to
 * mxparser operators and expands brace groups such as {FRA,1,2} through ParseFx, which is built on
 * the Groups helpers. ComputeVar then substitutes stored variables through ReplaceVars before
 * Compute runs mxparser, while ComputeRaw skips that substitution. The Variables dictionary is the
 * only instance state and is filled through NewVarDefinied.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using org.mariuszgromada.math.mxparser;
using Xamarin.Forms;


namespace Limit
{
	class CalcCore
	{
		/// <summary>
		/// Maps a variable name to the expression text that replaces it. The answer symbol is
		/// present from the start with an empty value.
		/// </summary>
		Dictionary<string, string> Variables{ get; set; }


		public CalcCore()
		{
			Variables = new Dictionary<string, string>();
			Variables.Add("ₔ", "");
		}

		public static bool ValidExpression(string expr)
		{
			Expression mxp = new Expression(expr);

			return mxp.checkSyntax();
		}

		/// <summary>
		/// Variables are substituted after the symbol rewrite, so a stored value goes into the
		/// expression as it stands and is not itself passed through ParseForXcas.
		/// </summary>
		public string ComputeVar(string raw)
		{
			string parse = ParseForXcas(raw);
			parse = ReplaceVars(parse);

			return Compute(parse);
		}

		public static string ComputeRaw(string raw)
		{
			string parse = ParseForXcas(raw);

			return Compute(parse);
		}

		/// <summary>
		/// Returns the result in invariant culture so the decimal separator is a dot. If mxparser
		/// throws, the exception text is returned instead, and a NaN result gives an empty string.
		/// </summary>
		public static string Compute(string expr)
		{
			double res;
			try
			{
				Expression mxp = new Expression(expr);
				res = mxp.calculate();
			}
			catch(System.Exception e)
			{
				return e.Message;
			}

			if (double.IsNaN(res))
			{
				return "";
			}
			else
				return res.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// IsModifiableVar returns true, so an existing name is removed first. Redefining a name
		/// therefore replaces its value instead of making Add throw.
		/// </summary>
		public void NewVarDefinied(string name, string value)
		{
			if(IsModifiableVar(name) && Variables.ContainsKey(name))
				Variables.Remove(name);

			Variables.Add(name, value);
		}

		public bool IsModifiableVar(string name)
		{
			return true;
		}

		/// <summary>
		/// Symbols are mapped before ParseFx so function arguments arrive already converted, and
		/// unary plus is dropped last: +2×(+3) becomes 2*(3). A percent sign becomes a division by
		/// 100, so 50%2 becomes 50/100*2.
		/// </summary>
		public static string ParseForXcas(string raw)
		{
			raw = raw.Replace("×", "*");
			raw = raw.Replace("÷", "/");
			raw = raw.Replace("%", "/100*");
			raw = raw.Replace("⋿", "*10^");
			raw = raw.Replace("ℯ", "e");
			raw = raw.Replace("π", "pi");
			raw = ParseFx(raw);

			raw = raw.Replace("(+", "(");
			if (raw != "" && raw[0] == '+')
				raw = raw.Remove(0, 1);

			return raw;
		}


		#region Group


		/// <summary>
		/// Returns each top-level group with its delimiters, so a{b{c}}d{e} gives {b{c}} and {e}.
		/// Inner groups stay inside their parent.
		/// </summary>
		public static List<string> Groups(string expr, char beg, char end)
		{
			List<string> lstr = new List<string>();
			int b = 0;
			int counter = 0;

			int i = 0;
			foreach (char c in expr)
			{
				if (c == beg)
				{
					if (counter == 0)
					{
						b = i;
					}
					counter++;
				}
				else
				if (c == end)
				{
					if (counter == 1)
					{
						lstr.Add(expr.Substring(b, (i - b + 1)));
					}
					counter--;
				}

				i++;
			}

			return lstr;
		}

		/// <summary>
		/// Gives the start index of each top-level group in the same order as Groups, so the two
		/// lists can be read side by side.
		/// </summary>
		public static List<int> GroupsIndexes(string expr, char beg, char end)
		{
			List<int> indx = new List<int>();
			int counter = 0;

			int i = 0;
			foreach (char c in expr)
			{
				if (c == beg)
				{
					if (counter == 0)
					{
						indx.Add(i);
					}
					counter++;
				}
				else
				if (c == end)
				{
					counter--;
				}

				i++;
			}

			return indx;
		}

		public static string FirstGroup(string expr, char beg, char end)
		{
			List<string> ls = Groups(expr, beg, end);

			if (ls.Count != 0)
				return ls[0];

			return "";
		}

		public static int FirstGroupIndex(string expr, char beg, char end)
		{
			List<int> ls = GroupsIndexes(expr, beg, end);

			if (ls.Count != 0)
				return ls[0];

			return -1;
		}

		public static string LastGroup(string expr, char beg, char end)
		{
			List<string> ls = Groups(expr, beg, end);

			if (ls.Count != 0)
				return ls[ls.Count - 1];

			return "";
		}

		public static int LastGroupIndex(string expr, char beg, char end)
		{
			List<int> ls = GroupsIndexes(expr, beg, end);

			if (ls.Count != 0)
				return ls[ls.Count - 1];

			return -1;
		}


		#endregion

		/// <summary>
		/// Rewrites each top-level brace group into mxparser syntax and recurses into each
		/// argument. Commas of inner groups are swapped for µ so that splitting on commas yields
		/// only this group's arguments, then swapped back. For example, {POW,2,{SQR,3}} becomes
		/// (2)^((3)^2). An unknown code, or a group with too few arguments, leaves speccase empty,
		/// and that group is deleted from the expression.
		/// </summary>
		public static string ParseFx(string expr)
		{
			List<string> ls = Groups(expr, '{', '}');
			List<int> lsi = GroupsIndexes(expr, '{', '}');

			int i = 0;
			if (ls.Count != 0)
			{
				foreach (string s in ls)
				{
					string sparg = Str.TrimString(s, '{', '}');

					List<string> ls2 = Groups(sparg, '{', '}');
					List<int> ls2i = GroupsIndexes(sparg, '{', '}');

					if (ls2.Count != 0)
					{
						int itl2 = 0;
						foreach (string s2 in ls2)
						{
							string s3 = s2.Replace(",", "µ");
							sparg = Str.ReplaceInString(sparg, s2, s3, ls2i[itl2]);
							itl2++;
						}
					}


					string[] paramfx = sparg.Split(",");

					string speccase = "";
					for (int k = 0; k < paramfx.Length; k++)
					{
						paramfx[k] = paramfx[k].Replace("µ", ",");
					}

					try
					{
						switch (paramfx[0])
						{
							case "TEN": speccase = "10^(" + ParseFx(paramfx[1]) + ")"; break;
							case "FRA": speccase = "((" + ParseFx(paramfx[1]) + ")/(" + ParseFx(paramfx[2]) + "))"; break;
							case "FAC": speccase = "("+ParseFx(paramfx[1])+")!"; break;
							case "SQR": speccase = "(" + ParseFx(paramfx[1]) + ")^2"; break;
							case "SQT": speccase = "sqrt(" + ParseFx(paramfx[1]) + ")"; break;
							case "POW": speccase = "(" + ParseFx(paramfx[1]) + ")^(" + ParseFx(paramfx[2]) + ")"; break;
							case "EXP": speccase = "exp(" + ParseFx(paramfx[1]) + ")"; break;
							case "LGN": speccase = "ln(" + ParseFx(paramfx[1]) + ")"; break;
							case "LOG": speccase = "log10(" + ParseFx(paramfx[1]) + ")"; break;
							case "SIN": speccase = "sin(" + ParseFx(paramfx[1]) + ")"; break;
							case "COS": speccase = "cos(" + ParseFx(paramfx[1]) + ")"; break;
							case "TAN": speccase = "tan(" + ParseFx(paramfx[1]) + ")"; break;
							case "ASN": speccase = "asin(" + ParseFx(paramfx[1]) + ")"; break;
							case "ACS": speccase = "acos(" + ParseFx(paramfx[1]) + ")"; break;
							case "ATN": speccase = "atan(" + ParseFx(paramfx[1]) + ")"; break;
							case "SNH": speccase = "sinh(" + ParseFx(paramfx[1]) + ")"; break;
							case "CSH": speccase = "cosh(" + ParseFx(paramfx[1]) + ")"; break;
							case "TNH": speccase = "tanh(" + ParseFx(paramfx[1]) + ")"; break;
							case "ASH": speccase = "asinh(" + ParseFx(paramfx[1]) + ")"; break;
							case "ACH": speccase = "acosh(" + ParseFx(paramfx[1]) + ")"; break;
							case "ATH": speccase = "atanh(" + ParseFx(paramfx[1]) + ")"; break;
						}
					}
					catch (Exception e)
					{
						Console.WriteLine(e.Message);
					}

					// string.Replace changes every identical copy of the group at once.
					expr = expr.Replace(s, speccase);
					i++;
				}
			}

			return expr;
		}

		/// <summary>
		/// Finds an upper-case name or the answer symbol, with an optional operator on either side,
		/// and swaps it for its value in parentheses. The E of a number such as 1E+20 is no name.
		/// </summary>
		public string ReplaceVars(string expr)
		{
			// Only upper-case letters form a name, so the lower-case function and constant names
			// written by ParseForXcas, such as sin or pi, are left alone.
			Regex r = new Regex(@"[\(\)+\-*\/,]?(?!(?<=[0-9.])E[+\-]?[0-9])[A-Z]+[\(\)+\-*\/,]?|ₔ");
			Match m = r.Match(expr);
			int substitutions = 0;

			// The search restarts from the beginning after each substitution, so names brought in
			// by a value are expanded too. With A defined as 2+ₔ and ₔ as 3, A*2 becomes (2+ₔ)*2
			// and then (2+(3))*2.
			while (m.Value != "")
			{
				string v = m.Value;
				int offset = 0;

				// The regex may take one operator or bracket on each side. It is stripped so that
				// only the name is replaced, and offset moves the insert point past a stripped
				// leading character.
				if (v[0] == '(' || v[0] == ')' || v[0] == '+' || v[0] == '-' || v[0] == '*' || v[0] == '/' || v[0] == ',')
				{
					v = v.Remove(0, 1);
					offset = 1;
				}
				if (v[v.Length - 1] == '(' || v[v.Length - 1] == ')' || v[v.Length - 1] == '+' || v[v.Length - 1] == '-' || v[v.Length - 1] == '*' || v[v.Length - 1] == '/' || v[v.Length - 1] == ',')
				{
					v = v.Remove(v.Length - 1, 1);
				}

				int vl = v.Length;

				// The counter allows at most 1000 replacements before the else branch runs.
				if (Variables.ContainsKey(v) && substitutions++ < 1000)
				{
					string val = "(" + Variables[v] + ")";
					expr = expr.Remove(m.Index + offset, vl);
					expr = expr.Insert(m.Index + offset, val);
				}
				else
				{
					// An unknown name, or a name whose definition refers back to itself and so never
					// stops expanding, empties the whole expression.
					expr = "";
					break;
				}

				m = r.Match(expr);
			}


			return expr;
		}

	}
}
