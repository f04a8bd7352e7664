/*
 * Evaluates arithmetic formula strings with the Jace engine, using a culture built from the
 * document language id. It adds a rnd function and returns NaN instead of throwing when a formula
 * fails.
 */
using System.Globalization;
using Jace;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BindingCalculator
    {
        #region Fields

        private CalculationEngine _calculationEngine;

        #endregion

        #region Constructors and Destructors

        public BindingCalculator(int documentLanguageId)
        {
            this._calculationEngine = this.CreateEngine(documentLanguageId);
        }

        #endregion

        #region Public Methods and Operators

        public double Calc(string formula)
        {
            try
            {
                // Any parse or evaluation error is turned into NaN, so callers must handle NaN
                // results.
                return this._calculationEngine.Calculate(formula);
            }
            catch
            {
                return double.NaN;
            }
        }

        #endregion

        #region Methods

        private CalculationEngine CreateEngine(int documentLanguageId)
        {
            var options = new CalculationEngine(new CultureInfo(documentLanguageId));
            // rnd uses Math.Round's default rounding to even, so rnd(2.5) is 2 and rnd(3.5) is 4.
            options.AddFunction("rnd", (a) => { return System.Math.Round(a); });
            return options;
        }

        #endregion
    }
}
