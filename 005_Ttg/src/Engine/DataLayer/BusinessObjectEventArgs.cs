using System;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
namespace Jalbebex.Ttg.Engine.DataLayer
{
    /// <summary>
    /// Provides access to the <see cref="DatabaseImport.AfterImportField" /> event.
    /// </summary>
    public class BusinessObjectEventArgs : EventArgs
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessObjectEventArgs" /> class.
        /// </summary>
        public BusinessObjectEventArgs(BusinessObject businessObject)
        {
            // Stored as given without a null check. DatabaseImport passes the object it has just
            // added to its result list.
            this.BusinessObject = businessObject;
        }

        public BusinessObject BusinessObject { get; private set; }

    }
}
