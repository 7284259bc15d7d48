/*
 * Contract for entity repositories: list all, filter by predicate, fetch by code, and add, update
 * or delete one entity, with disposal required.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data.Entity;
using welnoTra.BLL;
using System.Data.OleDb;

namespace welnoTra.DAL
{
    public interface IRepository<EntityType> : IDisposable
    {
        IEnumerable<EntityType> List();

        IEnumerable<EntityType> Filter(Expression<Func<EntityType, bool>> expression);

        EntityType GetByCode(string code);

        void Add(EntityType entity);

        void Update(EntityType entity);

        void Delete(EntityType entity);
    }
}
