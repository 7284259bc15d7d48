using System;

namespace welnoTra.DAL
{
    /// <summary>
    /// Owns one DbContext that every repository built from this instance shares. Dispose here, not
    /// in the repositories, ends it.
    /// </summary>
    public class UnitOfWork : IDisposable
    {
        /// <summary>
        /// The current DbContext, wich allows to manipulate the domain classes and persist changes into the database
        /// It will be injected thru repository constructors and shared between them
        /// </summary>
        public System.Data.Entity.DbContext Context { get; private set; }

        public UnitOfWork(System.Data.Entity.DbContext context)
        {
            this.Context = context;
        }

        /// <summary>
        /// Commits changes for all repositories.
        /// Should be called byt outside classes which need to persist changes to the database.
        /// </summary>
        public void Commit()
        {
            // Saves pending changes from all repositories on this context in a single SaveChanges
            // call.
            this.Context.SaveChanges();
        }

        ~UnitOfWork()
        {
            // Passes false so the finalizer never touches the context, which may already have been
            // finalized.
            Dispose(false);
        }

        private bool isDisposed = false;
        protected void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls a no-op.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.Context != null) //If we have a context, shut it down.
                    {
                        this.Context.Dispose();
                    }
                }

                this.isDisposed = true;
                // After disposal Context is null, so a later Commit throws NullReferenceException.
                this.Context = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
