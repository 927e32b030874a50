/*
 * Base of every layout entity; each new instance gets a fresh random Guid as its id.
 */
using System;

namespace Jalbebex.Ttg.Smithy.Models
{
    public abstract class SmithyEntity
    {
        public Guid? Id { get; set; }

        protected SmithyEntity()
        {
            Id = Guid.NewGuid();
        }
    }
}
