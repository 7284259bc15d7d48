/*
 * Generic data-access contract: list, filter by an expression-tree predicate that implementations
 * can inspect or translate, fetch by integer code, add, update and delete; it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace B1WebAPI.WorkFlow.DAL.Entity
{
    public interface IRepository<EntityType>:IDisposable
    {
        IEnumerable<EntityType> List();

        IEnumerable<EntityType> Filter(Expression<Func<EntityType, Boolean>> expression);

        EntityType GetByCode(Int32 code);

        void Add(EntityType entity);

        void Update(EntityType entity);

        void Delete(EntityType entity);
    }
}
