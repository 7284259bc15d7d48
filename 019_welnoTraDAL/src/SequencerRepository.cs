/*
 * Stores and looks up Z_UDT_SEQUENCER records through the welnoTraEntities context owned by a
 * UnitOfWork. FindSequencerByUDT and GetByCode both go through Filter and take the first match.
 * Writes are only staged in the shared change tracker until the UnitOfWork commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;
using System.Linq.Expressions;

namespace welnoTra.DAL
{
    public class SequencerRepository : IRepository<Z_UDT_SEQUENCER>, IDisposable
    {
        private welnoTraEntities Context { get; set; }

        public SequencerRepository(UnitOfWork uow)
        {
            // The cast throws InvalidCastException unless the UnitOfWork wraps a welnoTraEntities
            // context.
            Context = (welnoTraEntities)uow.Context;
        }

        public Z_UDT_SEQUENCER FindSequencerByUDT(string udtName)
        {
            // Returns null when no row has that table name. If several rows match, the one picked
            // follows database order, because no OrderBy is applied.
            return Filter(x => x.U_zed_UDTTableName == udtName).FirstOrDefault();
        }

        public System.Collections.Generic.IEnumerable<Z_UDT_SEQUENCER> List()
        {
            return Context.Z_Udt_Sequencers.ToList();
        }



        public System.Collections.Generic.IEnumerable<Z_UDT_SEQUENCER> Filter(System.Linq.Expressions.Expression<Func<Z_UDT_SEQUENCER, bool>> expression)
        {
            return Context.Z_Udt_Sequencers.Where(expression).AsEnumerable();
        }

        public Z_UDT_SEQUENCER GetByCode(string code)
        {
            return this.Filter(x => x.Code == code).FirstOrDefault();
        }

        public void Add(Z_UDT_SEQUENCER entity)
        {
            Context.Z_Udt_Sequencers.Add(entity);
        }

        public void Delete(Z_UDT_SEQUENCER entity)
        {
            Context.Z_Udt_Sequencers.Remove(entity);
        }

        public void Update(Z_UDT_SEQUENCER entity)
        {
            Context.Z_Udt_Sequencers.Attach(entity);
            // Marking the attached entity Modified flags every property, so SaveChanges writes all
            // columns, not just the ones that changed.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Dispose()
        {
        }
    }
}
