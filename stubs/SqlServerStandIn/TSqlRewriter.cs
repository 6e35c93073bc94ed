// Part of the SQL Server stand-in: rewrites the T-SQL constructs the product uses into MariaDB SQL
// (TOP n, ISNULL, DATEDIFF/DATEADD, CONVERT, '+' on strings, [name], LIKE '[1-9]', UPDATE...FROM,
// WITH (NOLOCK), N'...', GETDATE/GETUTCDATE, DELETE without FROM, "COUNT ("). String literals are set aside first,
// so that nothing inside them is touched; everything else passes through as it is.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	internal static class TSqlRewriter
	{
		private const char LiteralStart = '\u0001';
		private const char LiteralEnd = '\u0002';

		// Column names of the product that MariaDB reserves (SQL Server does not).
		private static readonly Regex ReservedNames = new Regex(@"(?<![@`\w])(LIMIT|CONDITION)(?![`\w])", RegexOptions.IgnoreCase);

		// SQL Server date parts: MariaDB unit and the format that cuts a date down to that unit, since
		// DATEDIFF counts the unit's boundaries crossed. 'y' is day of year, which counts as days.
		private static readonly Dictionary<string, string[]> DateParts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "year", new[] { "YEAR", "%Y-01-01" } }, { "yy", new[] { "YEAR", "%Y-01-01" } }, { "yyyy", new[] { "YEAR", "%Y-01-01" } },
			{ "month", new[] { "MONTH", "%Y-%m-01" } }, { "mm", new[] { "MONTH", "%Y-%m-01" } }, { "m", new[] { "MONTH", "%Y-%m-01" } },
			{ "day", new[] { "DAY", "%Y-%m-%d" } }, { "dd", new[] { "DAY", "%Y-%m-%d" } }, { "d", new[] { "DAY", "%Y-%m-%d" } },
			{ "dayofyear", new[] { "DAY", "%Y-%m-%d" } }, { "dy", new[] { "DAY", "%Y-%m-%d" } }, { "y", new[] { "DAY", "%Y-%m-%d" } },
			{ "hour", new[] { "HOUR", "%Y-%m-%d %H:00:00" } }, { "hh", new[] { "HOUR", "%Y-%m-%d %H:00:00" } },
			{ "minute", new[] { "MINUTE", "%Y-%m-%d %H:%i:00" } }, { "mi", new[] { "MINUTE", "%Y-%m-%d %H:%i:00" } }, { "n", new[] { "MINUTE", "%Y-%m-%d %H:%i:00" } },
			{ "second", new[] { "SECOND", "%Y-%m-%d %H:%i:%s" } }, { "ss", new[] { "SECOND", "%Y-%m-%d %H:%i:%s" } }, { "s", new[] { "SECOND", "%Y-%m-%d %H:%i:%s" } },
		};

		public static string Rewrite(string sql)
		{
			if (string.IsNullOrEmpty(sql))
				return sql;
			List<string> literals = new List<string>();
			string text = SetLiteralsAside(sql, literals);

			// The hint is dropped, not mapped: such reads run at the session's isolation level
			// instead of the read-uncommitted reading SQL Server gives that table.
			text = Regex.Replace(text, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"\[([^\]\[]+)\]", "`$1`");
			text = ReservedNames.Replace(text, "`$1`");
			// NOW() and UTC_TIMESTAMP() without a precision give whole seconds, where GETDATE and
			// GETUTCDATE carry fractions of a second.
			text = Regex.Replace(text, @"\bGETDATE\s*\(\s*\)", "NOW()", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"\bGETUTCDATE\s*\(\s*\)", "UTC_TIMESTAMP()", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
			// SQL Server allows a space before an aggregate's parenthesis ("COUNT (*)"); MariaDB does not.
			text = Regex.Replace(text, @"\b(COUNT|SUM|MIN|MAX|AVG)\s+\(", "$1(", RegexOptions.IgnoreCase);
			// FROM is added only where a plain table name is followed by WHERE; DELETE t with no
			// WHERE, or with a quoted name, is left as written.
			text = Regex.Replace(text, @"^\s*DELETE\s+(?!FROM\b)(?=\w+\s+WHERE\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
			text = ReplaceFunction(text, "DATEDIFF", DateDiff);
			text = ReplaceFunction(text, "DATEADD", DateAdd);
			text = ReplaceFunction(text, "CONVERT", Convert);
			text = Regex.Replace(text, @"\bLIKE\s+" + LiteralStart + @"(\d+)" + LiteralEnd, match => LikeWithRange(match, literals), RegexOptions.IgnoreCase);
			text = Concatenations(text);
			text = Top(text);
			text = UpdateFrom(text);
			return PutLiteralsBack(text, literals);
		}

		#region String literals

		private static string SetLiteralsAside(string sql, List<string> literals)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < sql.Length; i++)
			{
				if (sql[i] != '\'')
				{
					text.Append(sql[i]);
					continue;
				}
				int end = i + 1;
				while (end < sql.Length && (sql[end] != '\'' || (end + 1 < sql.Length && sql[end + 1] == '\'')))
					end += sql[end] == '\'' ? 2 : 1;
				// N'...' (unicode literal) is a plain literal in MariaDB.
				if (text.Length > 0 && char.ToUpperInvariant(text[text.Length - 1]) == 'N' && (text.Length == 1 || !IsWordChar(text[text.Length - 2])))
					text.Length--;
				text.Append(LiteralStart).Append(literals.Count).Append(LiteralEnd);
				literals.Add(sql.Substring(i, Math.Min(end + 1, sql.Length) - i));
				i = end;
			}
			return text.ToString();
		}

		private static string PutLiteralsBack(string text, List<string> literals)
		{
			return Regex.Replace(text, LiteralStart + @"(\d+)" + LiteralEnd, match => literals[int.Parse(match.Groups[1].Value)]);
		}

		/// <summary>LIKE with a T-SQL character range ('Q1_RESULT_[1-9]') becomes a REGEXP matching the whole value.</summary>
		private static string LikeWithRange(Match match, List<string> literals)
		{
			int index = int.Parse(match.Groups[1].Value);
			string pattern = literals[index].Substring(1, literals[index].Length - 2).Replace("''", "'");
			if (pattern.IndexOf('[') < 0)
				return match.Value;
			StringBuilder regex = new StringBuilder("^");
			bool inRange = false;
			foreach (char c in pattern)
			{
				if (inRange)
					inRange = c != ']';
				else if (c == '[')
					inRange = true;
				else if (c == '%')
				{
					regex.Append(".*");
					continue;
				}
				else if (c == '_')
				{
					regex.Append('.');
					continue;
				}
				else if (".^$*+?(){}|\\".IndexOf(c) >= 0)
					regex.Append('\\');
				regex.Append(c);
			}
			literals[index] = "'" + regex.Append('$').ToString().Replace("'", "''") + "'";
			return "REGEXP " + LiteralStart + index + LiteralEnd;
		}

		#endregion

		#region Functions

		/// <summary>Replaces every call NAME(arg, ...) by what the builder makes of its arguments (null leaves it).</summary>
		private static string ReplaceFunction(string text, string name, Func<List<string>, string> builder)
		{
			Regex call = new Regex(@"(?<![\w.`])" + name + @"\s*\(", RegexOptions.IgnoreCase);
			int from = 0;
			Match match;
			while ((match = call.Match(text, from)).Success)
			{
				int close = MatchingParenthesis(text, match.Index + match.Length - 1);
				List<string> arguments = SplitArguments(text.Substring(match.Index + match.Length, close - match.Index - match.Length));
				for (int i = 0; i < arguments.Count; i++)
					arguments[i] = ReplaceFunction(arguments[i], name, builder);
				string replacement = builder(arguments);
				if (replacement == null)
				{
					from = match.Index + match.Length;
					continue;
				}
				text = text.Substring(0, match.Index) + replacement + text.Substring(close + 1);
				from = match.Index + replacement.Length;
			}
			return text;
		}

		private static string DateDiff(List<string> arguments)
		{
			string[] part;
			// A date part the table lacks, such as week, quarter or millisecond, leaves the
			// DATEDIFF call as written; DateAdd below does the same.
			if (arguments.Count != 3 || !DateParts.TryGetValue(arguments[0], out part))
				return null;
			return "TIMESTAMPDIFF(" + part[0] + ", DATE_FORMAT(" + arguments[1] + ", '" + part[1] + "'), DATE_FORMAT(" + arguments[2] + ", '" + part[1] + "'))";
		}

		private static string DateAdd(List<string> arguments)
		{
			string[] part;
			if (arguments.Count != 3 || !DateParts.TryGetValue(arguments[0], out part))
				return null;
			return "TIMESTAMPADD(" + part[0] + ", " + arguments[1] + ", " + arguments[2] + ")";
		}

		/// <summary>CONVERT(decimal|varchar(n)|datetime, value[, style]); styles 111 (yyyy/mm/dd) and 120 (yyyy-mm-dd hh:mi:ss).</summary>
		private static string Convert(List<string> arguments)
		{
			if (arguments.Count < 2)
				return null;
			string type = arguments[0].ToLowerInvariant();
			string style = arguments.Count > 2 ? arguments[2] : "";
			// Only a bare decimal or numeric is rewritten, to SQL Server's default (18,0); one
			// with its own precision, as decimal(10,2), and a varchar with no length stay as
			// CONVERT.
			if (type == "decimal" || type == "numeric")
				return "CAST(" + arguments[1] + " AS DECIMAL(18,0))";
			if (type == "datetime")
				return "CAST(" + arguments[1] + " AS DATETIME)";
			Match varchar = Regex.Match(type, @"^n?(var)?char\s*\(\s*(\d+)\s*\)$");
			if (!varchar.Success)
				return null;
			// Styles other than 111 and 120, such as 103, are not applied: the value is cast to
			// text in MariaDB's own format.
			string value = style == "111" ? "DATE_FORMAT(" + arguments[1] + ", '%Y/%m/%d')"
				: style == "120" ? "DATE_FORMAT(" + arguments[1] + ", '%Y-%m-%d %H:%i:%s')"
				: "CAST(" + arguments[1] + " AS CHAR)";
			return "LEFT(" + value + ", " + varchar.Groups[2].Value + ")";
		}

		#endregion

		#region String concatenation

		/// <summary>A chain a + b + ... with a string literal among its operands becomes CONCAT(a, b, ...).</summary>
		private static string Concatenations(string text)
		{
			for (int plus = text.IndexOf('+'); plus >= 0; plus = text.IndexOf('+', plus + 1))
			{
				int start = OperandStart(text, plus);
				if (start < 0)
					continue;
				List<string> operands = new List<string> { text.Substring(start, plus - start).Trim() };
				int end = plus;
				while (end < text.Length && text[end] == '+')
				{
					int operandEnd = OperandEnd(text, end + 1);
					if (operandEnd < 0)
						break;
					operands.Add(text.Substring(end + 1, operandEnd - end - 1).Trim());
					end = operandEnd;
					while (end < text.Length && char.IsWhiteSpace(text[end]))
						end++;
				}
				// Only a chain holding a string literal is taken for text; a + b of two string
				// columns stays '+', which MariaDB adds as numbers where SQL Server joins them.
				if (operands.Count < 2 || !operands.Exists(operand => operand[0] == LiteralStart))
					continue;
				string concat = "CONCAT(" + string.Join(", ", operands) + ")";
				while (char.IsWhiteSpace(text[end - 1]))
					end--;
				text = text.Substring(0, start) + concat + text.Substring(end);
				plus = start + "CONCAT(".Length;
			}
			return text;
		}

		/// <summary>Start of the operand ending just before position (a name, literal, parameter or call); -1 if none.</summary>
		private static int OperandStart(string text, int position)
		{
			int i = position - 1;
			while (i >= 0 && char.IsWhiteSpace(text[i]))
				i--;
			if (i < 0)
				return -1;
			if (text[i] == ')')
				i = MatchingParenthesisBack(text, i) - 1;
			else if (!IsOperandChar(text[i]))
				return -1;
			while (i >= 0 && IsOperandChar(text[i]))
				i--;
			return i + 1;
		}

		/// <summary>End (exclusive) of the operand starting after position; -1 if none.</summary>
		private static int OperandEnd(string text, int position)
		{
			int i = position;
			while (i < text.Length && char.IsWhiteSpace(text[i]))
				i++;
			int start = i;
			while (i < text.Length && IsOperandChar(text[i]))
				i++;
			if (i < text.Length && text[i] == '(')
				i = MatchingParenthesis(text, i) + 1;
			return i == start ? -1 : i;
		}

		private static bool IsOperandChar(char c)
		{
			return IsWordChar(c) || c == '.' || c == '@' || c == '`' || c == LiteralStart || c == LiteralEnd;
		}

		#endregion

		#region Statements

		/// <summary>SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT.</summary>
		private static string Top(string text)
		{
			// Only TOP after SELECT is rewritten; TOP in UPDATE, DELETE or INSERT passes through
			// as written.
			Regex top = new Regex(@"\b(SELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:\(\s*(\w+)\s*\)|(\w+))\s*", RegexOptions.IgnoreCase);
			Match match;
			while ((match = top.Match(text)).Success)
			{
				string count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
				int end = match.Index + match.Length;
				for (int depth = 0; end < text.Length; end++)
				{
					if (text[end] == '(')
						depth++;
					else if (text[end] == ')' && depth-- == 0)
						break;
				}
				string body = text.Substring(match.Index + match.Length, end - match.Index - match.Length).TrimEnd();
				bool semicolon = body.EndsWith(";");
				body = body.TrimEnd(';', ' ');
				text = text.Substring(0, match.Index) + match.Groups[1].Value + body + " LIMIT " + count + (semicolon ? ";" : "") + text.Substring(end);
			}
			return text;
		}

		/// <summary>UPDATE t SET ... FROM t, u WHERE ... becomes UPDATE t, u SET t.... WHERE ...</summary>
		private static string UpdateFrom(string text)
		{
			Match update = Regex.Match(text, @"^\s*UPDATE\s+([\w`]+)\s+SET\s+", RegexOptions.IgnoreCase);
			if (!update.Success)
				return text;
			int from = TopLevelKeyword(text, "FROM", update.Length);
			if (from < 0)
				return text;
			int where = TopLevelKeyword(text, "WHERE", from);
			if (where < 0)
				where = text.Length;
			string table = update.Groups[1].Value;
			string tables = text.Substring(from + 4, where - from - 4).Trim();
			if (!Regex.IsMatch(tables, @"(^|,)\s*" + Regex.Escape(table) + @"\s*(,|$)", RegexOptions.IgnoreCase))
				tables = table + ", " + tables;
			List<string> assignments = SplitArguments(text.Substring(update.Length, from - update.Length));
			for (int i = 0; i < assignments.Count; i++)
				if (!Regex.IsMatch(assignments[i], @"^[\w`]+\.", RegexOptions.None))
					assignments[i] = table + "." + assignments[i];
			return "UPDATE " + tables + " SET " + string.Join(", ", assignments) + " " + text.Substring(where);
		}

		private static int TopLevelKeyword(string text, string keyword, int from)
		{
			int depth = 0;
			for (int i = from; i < text.Length; i++)
			{
				if (text[i] == '(')
					depth++;
				else if (text[i] == ')')
					depth--;
				else if (depth == 0 && (i == 0 || !IsWordChar(text[i - 1])) && string.Compare(text, i, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
					&& (i + keyword.Length == text.Length || !IsWordChar(text[i + keyword.Length])))
					return i;
			}
			return -1;
		}

		#endregion

		#region Parentheses and arguments

		private static int MatchingParenthesis(string text, int open)
		{
			int depth = 0;
			for (int i = open; i < text.Length; i++)
			{
				if (text[i] == '(')
					depth++;
				else if (text[i] == ')' && --depth == 0)
					return i;
			}
			throw new FormatException("Unbalanced parenthesis in: " + text);
		}

		private static int MatchingParenthesisBack(string text, int close)
		{
			int depth = 0;
			for (int i = close; i >= 0; i--)
			{
				if (text[i] == ')')
					depth++;
				else if (text[i] == '(' && --depth == 0)
					return i;
			}
			throw new FormatException("Unbalanced parenthesis in: " + text);
		}

		private static List<string> SplitArguments(string text)
		{
			List<string> arguments = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '(')
					depth++;
				else if (text[i] == ')')
					depth--;
				else if (text[i] == ',' && depth == 0)
				{
					arguments.Add(text.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			arguments.Add(text.Substring(start).Trim());
			return arguments;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		#endregion
	}
}
