// Stand-in for the ExpressionEvaluation library: hands the arithmetic to System.Data.DataTable.Compute.
using System.Data;

namespace ExpressionEvaluation
{
    public class ExpressionEval
    {
        public ExpressionEval(bool caseSensitive)
        {
        }

        public string Expression { get; set; }

        public object Result { get; private set; }

        public void Evaluate()
        {
            Result = new DataTable().Compute(Expression, null);
        }
    }
}
