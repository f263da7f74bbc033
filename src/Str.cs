/*
 * Splits and trims arithmetic expression strings with static helpers that share no state.
 * GetMathGroups swaps each top-level parenthesized or braced group for a numbered "#n#"
 * placeholder through ReplaceString or ReplaceInString. It then rewrites minus signs, splits on
 * "+" and puts the groups back into each term. FirstMathGroup and LastMathGroup scan from the
 * start or the end to take one operand: either a whole balanced group or the text up to the
 * nearest +, -, ×, ÷ or comma. TrimString strips one outer pair of delimiters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Limit
{
    class Str
    {
        /// <summary>
        /// Drops the first and last characters only when they equal beg and end, so
        /// TrimString("(a+b)", '(', ')') gives "a+b" and "a+b" comes back unchanged. An empty
        /// string throws, since str[0] is read first.
        /// </summary>
        public static string TrimString(string str, char beg, char end)
        {
            int a = str.Length - 1;
            if (str[0] == beg && str[a] == end)
            {
                // Removing the last character before the first keeps index a inside the string.
                str = str.Remove(a, 1);
                str = str.Remove(0, 1);
            }
            return str;
        }
        /// <summary>
        /// Overwrites torep.Length characters at index with rep without checking what they were,
        /// and an index at or past the end returns str unchanged. When the removed span reaches the
        /// end, everything from index is cut: ReplaceInString("ab{x}", "{x}", "#0#", 2) gives
        /// "ab#0#".
        /// </summary>
        public static string ReplaceInString(string str, string torep, string rep, int index)
        {
            if (index < str.Length)
            {
                if (index + torep.Length < str.Length)
                {
                    str = str.Remove(index, torep.Length);
                }
                else
                {
                    str = str.Remove(index);
                }
                str = str.Insert(index, rep);
            }
            return str;
        }
        //Replaces a part of a string with another set of characters
        //torep - the new text, beg - from what index, len - how many characters
        public static string ReplaceString(string str, string torep, int beg, int len)
        {
            // String.Remove throws when beg plus len runs past the end of str.
            string temp = str.Remove(beg, len);
            temp = temp.Insert(beg, torep);
            return temp;
        }
        //Splits the string into the terms that are added or subtracted, groups in parentheses or braces remain as they are
        public static List<string> GetMathGroups(string str)
        {
            // strcp receives the placeholders while the loop reads the untouched str, and i
            // indexes strcp rather than str.
            string strcp = str;
            List<string> subgroups = new List<string>();
            int count = 0;
            int i = 0;
            int beg = 0;
            //parentheses
            int parenth = -1;
            //brackets
            int bracket = -1;
            foreach (char c in str)
            {
                // A depth of -1 means no group is open. Inside a parenthesis group braces are not
                // counted, and inside a brace group parentheses are not.
                if (parenth != -1)
                {
                    if(c == '(')
                    {
                        parenth++;
                    }
                    else if(c == ')')
                    {
                        parenth--;
                    }
                    if (c == ')' && parenth == 0)
                    {
                        string tok = strcp.Substring(beg, i - beg + 1);
                        string rep = "#" + count + "#";
                        strcp = ReplaceString(strcp, rep, beg, tok.Length);
                        subgroups.Add(tok);
                        count++;
                        // Shrinking i by the characters saved keeps it aligned with strcp. In
                        // "(a+b)-c" the group closes at i = 4 and strcp becomes "#0#-c". Then i
                        // drops to 2, and after i++ the '-' read from str index 5 sits at strcp
                        // index 3.
                        i -= (tok.Length - rep.Length);
                        parenth = -1;
                    }
                }
                else if (bracket != -1)
                {
                    if (c == '{')
                    {
                        bracket++;
                    }
                    else if (c == '}')
                    {
                        bracket--;
                    }
                    if (c == '}' && bracket == 0)
                    {
                        string tok = strcp.Substring(beg, i - beg + 1);
                        string rep = "#" + count + "#";
                        strcp = ReplaceInString(strcp, tok, rep, beg);
                        subgroups.Add(tok);
                        count++;
                        i -= (tok.Length - rep.Length);
                        bracket = -1;
                    }
                }
                // Only a character outside every group can open one, and the opener itself sets
                // depth 1, so it is not counted twice.
                if (parenth == -1 && bracket == -1)
                {
                    if (c == '(')
                    {
                        parenth = 1;
                        beg = i;
                    }
                    else if (c == '{')
                    {
                        bracket = 1;
                        beg = i;
                    }
                }
                i++;
            }
            // Rewriting "-" as "+-" keeps the minus sign on its term after splitting on "+". A
            // leading minus yields an empty first term: "-a" gives "" and "-a". A minus right after
            // ×, ÷, *, / or ^ signs a factor and stays in its term: "2×-3" stays one term. An
            // unclosed group is never replaced, so its inner operators still split.
            strcp = Regex.Replace(strcp, "(?<![×÷*/^])-", "+-");

            List<string> listwithSingleOpeartor = new List<string>();
            var a = strcp.Split("+");
            Regex reg = new Regex(@"\#[0-9]+\#");
            foreach (string st in a)
            {
                string st2 = st;
                foreach (Match g in reg.Matches(st))
                {
                    // The number between the hashes is the group's index in subgroups, since count
                    // rose by one for each stored group.
                    int ind = int.Parse(g.Value.Replace("#", ""));
                    st2 = st2.Replace(g.Value, subgroups[ind]);
                }
                listwithSingleOpeartor.Add(st2);
            }
            return listwithSingleOpeartor;
        }
        /// <summary>
        /// Returns the leading operand. A string starting with '(' or '{' yields the text through
        /// its matching closer, so "(a+(b))×c" gives "(a+(b))". Otherwise it yields the text before
        /// the first +, -, ×, ÷ or comma, so "2*3+1" gives "2*3". With no end found the whole
        /// string is returned, and a leading '-' yields an empty string.
        /// </summary>
        public static string FirstMathGroup(string str)
        {
            bool start = true;
            int len = -1;
            bool brackcheck = false;
            int brackcount = 0;
            string output = str;
            char left = '(';
            char right = ')';
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // Only the first character decides between group mode and operator mode.
                if (start)
                {
                    if (c == '(')
                    {
                        brackcheck = true;
                    }
                    if (c == '{')
                    {
                        brackcheck = true;
                        left = '{';
                        right = '}';
                    }
                    start = false;
                }
                if (!brackcheck)
                {
                    if (c == '+' || c == '-' || c == '×' || c == '÷' || c == ',')
                    {
                        len = i;
                        output = str.Substring(0, len);
                        break;
                    }
                }
                else
                {
                    if (c == left)
                    {
                        brackcount++;
                    }
                    else if (c == right)
                    {
                        brackcount--;
                    }
                    if (brackcount == 0)
                    {
                        len = i + 1;
                        output = str.Substring(0, len);
                        break;
                    }
                }
            }
            return output;
        }
        /// <summary>
        /// Mirror of FirstMathGroup that scans from the end: "a+(b-c)" gives "(b-c)" and "a×bc"
        /// gives "bc". A trailing closer first counts down to -1, and the matching opener brings
        /// the count back to 0.
        /// </summary>
        public static string LastMathGroup(string str)
        {
            bool start = true;
            int len = -1;
            bool brackcheck = false;
            int brackcount = 0;
            string output = str;
            char left = '(';
            char right = ')';
            for (int i = str.Length - 1; i >= 0; i--)
            {
                char c = str[i];
                if (start)
                {
                    if (c == ')')
                    {
                        brackcheck = true;
                    }
                    if (c == '}')
                    {
                        brackcheck = true;
                        left = '{';
                        right = '}';
                    }
                    start = false;
                }
                if (!brackcheck)
                {
                    if (c == '+' || c == '-' || c == '×' || c == '÷' || c == ',')
                    {
                        // len counts the characters after the operator, so a string ending in an
                        // operator, such as "a+", yields an empty string.
                        len = str.Length - i - 1;
                        output = str.Substring(i + 1, len);
                        break;
                    }
                }
                else
                {
                    if (c == left)
                    {
                        brackcount++;
                    }
                    else if (c == right)
                    {
                        brackcount--;
                    }
                    if (brackcount == 0)
                    {
                        len = str.Length - i;
                        output = str.Substring(i, len);
                        break;
                    }
                }
            }
            return output;
        }
    }
}
