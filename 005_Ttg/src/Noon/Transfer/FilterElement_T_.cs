/*
 * Typed filter element: stores the element through the base's untyped property and hides that
 * property behind a typed getter that casts it back.
 */
namespace Jalbebex.Ttg.Noon.Transfer {
    public abstract class FilterElement<T> : FilterElement {
        #region Constructors
        protected FilterElement(string title, T element) : base(title) {
            base.Element = element;
        }
        #endregion Constructors

        #region Properties
        public new T Element { get { return (T)base.Element; } }
        #endregion Properties
    }
}
