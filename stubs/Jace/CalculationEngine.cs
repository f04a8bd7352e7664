// Stand-in for Jace's CalculationEngine: formulas are read as Jace reads them (case-insensitive, the culture's decimal
// and list separators, ^ for power, all numbers double, Jace's functions and constants) and evaluated by NCalc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NCalc;

namespace Jace
{
	public class CalculationEngine
	{
		private static readonly Random random = new Random();

		private readonly char decimalSeparator;
		private readonly char argumentSeparator;
		private readonly Dictionary<string, Func<double[], double>> functions = new Dictionary<string, Func<double[], double>>
		{
			["sin"] = a => Math.Sin(a[0]), ["cos"] = a => Math.Cos(a[0]), ["tan"] = a => Math.Tan(a[0]),
			["csc"] = a => 1 / Math.Sin(a[0]), ["sec"] = a => 1 / Math.Cos(a[0]), ["cot"] = a => 1 / Math.Tan(a[0]),
			["asin"] = a => Math.Asin(a[0]), ["acos"] = a => Math.Acos(a[0]), ["atan"] = a => Math.Atan(a[0]), ["acot"] = a => Math.Atan(1 / a[0]),
			["loge"] = a => Math.Log(a[0]), ["log10"] = a => Math.Log10(a[0]), ["logn"] = a => Math.Log(a[0], a[1]),
			["sqrt"] = a => Math.Sqrt(a[0]), ["abs"] = a => Math.Abs(a[0]),
			["ceiling"] = a => Math.Ceiling(a[0]), ["floor"] = a => Math.Floor(a[0]), ["truncate"] = a => Math.Truncate(a[0]),
			["round"] = a => a.Length > 1 ? Math.Round(a[0], (int)a[1]) : Math.Round(a[0]),
			["if"] = a => a[0] != 0 ? a[1] : a[2],
			["ifless"] = a => a[0] < a[1] ? a[2] : a[3], ["ifmore"] = a => a[0] > a[1] ? a[2] : a[3], ["ifequal"] = a => a[0] == a[1] ? a[2] : a[3],
			["max"] = a => a.Max(), ["min"] = a => a.Min(), ["sum"] = a => a.Sum(), ["avg"] = a => a.Average(),
			["median"] = a =>
			{
				var sorted = a.OrderBy(v => v).ToArray();
				int middle = sorted.Length / 2;
				return sorted.Length % 2 == 0 ? (sorted[middle - 1] + sorted[middle]) / 2 : sorted[middle];
			},
			["random"] = a => random.NextDouble()
		};

		public CalculationEngine(CultureInfo cultureInfo)
		{
			decimalSeparator = cultureInfo.NumberFormat.NumberDecimalSeparator[0];
			argumentSeparator = cultureInfo.TextInfo.ListSeparator[0];
		}

		public void AddFunction(string functionName, Func<double, double> function)
		{
			functions[functionName.ToLowerInvariant()] = a => function(a[0]);
		}

		public double Calculate(string formulaText)
		{
			if (string.IsNullOrEmpty(formulaText))
				throw new ArgumentNullException(nameof(formulaText));

			var expression = new Expression(ToNCalc(formulaText.ToLowerInvariant()), ExpressionOptions.AllowBooleanCalculation, null, CultureInfo.InvariantCulture, null);
			expression.Parameters["e"] = Math.E;
			expression.Parameters["pi"] = Math.PI;
			foreach (var function in functions)
			{
				var body = function.Value;
				expression.Functions[function.Key] = data => body(Enumerable.Range(0, data.Count).Select(i => ToDouble(data.Evaluate(i))).ToArray());
			}

			return ToDouble(expression.Evaluate());
		}

		private static double ToDouble(object value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);

		/// <summary>
		/// Writes the formula in NCalc's invariant syntax: decimal separator '.', argument separator ',', power '**',
		/// and every number literal a double.
		/// </summary>
		private string ToNCalc(string formula)
		{
			var result = new StringBuilder(formula.Length + 8);
			for (int i = 0; i < formula.Length; i++)
			{
				char c = formula[i];
				if (char.IsLetter(c) || c == '_')
				{
					while (i < formula.Length && (char.IsLetterOrDigit(formula[i]) || formula[i] == '_'))
						result.Append(formula[i++]);
					i--;
				}
				else if (char.IsDigit(c) || (c == decimalSeparator && i + 1 < formula.Length && char.IsDigit(formula[i + 1])))
				{
					bool isDouble = false;
					for (; i < formula.Length; i++)
					{
						c = formula[i];
						if (char.IsDigit(c))
							result.Append(c);
						else if (c == decimalSeparator && !isDouble)
						{
							result.Append('.');
							isDouble = true;
						}
						else if (c == 'e' && i + 1 < formula.Length && (char.IsDigit(formula[i + 1]) || ((formula[i + 1] == '-' || formula[i + 1] == '+') && i + 2 < formula.Length && char.IsDigit(formula[i + 2]))))
						{
							result.Append(c).Append(formula[++i]);
							isDouble = true;
						}
						else
							break;
					}

					if (!isDouble)
						result.Append(".0");
					i--;
				}
				else if (c == argumentSeparator)
					result.Append(',');
				else if (c == '^')
					result.Append("**");
				else
					result.Append(c);
			}

			return result.ToString();
		}
	}
}
