/*
 * Collection of IExpression whose copying constructor adds what each source expression's Clone
 * returns, rather than the source's own element references.
 */
using Evtenia.Management.Collections;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    class ExpressionCollection : CollectionImpl<IExpression>, IExpressionCollection
    {
        public ExpressionCollection() : base()
        {
        }

        public ExpressionCollection(IExpressionCollection expressions)
			: base()
         {
             foreach (IExpression o in expressions)
             {
                 base.Add((IExpression)(o.Clone()));
             }
         }
    }
}
