// Stands in for the maker's Telnoren.Domain transaction context: a nesting unit of work over the
// database transactions of the data contexts enlisted in the current request or scope.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.Common;
using Telnoren.IoC;

namespace Telnoren.Domain
{
    /// <summary>
    /// Opening the outermost context begins a transaction on every enlisted unit of work (and on
    /// any enlisted while it is open). Inner contexts join it: their Commit only marks their part
    /// done, their Rollback (or Dispose without Commit) dooms the whole. The outermost Commit
    /// commits; its Rollback or Dispose without Commit rolls back.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TransactionContext : IDisposable
    {
        private readonly TransactionState state;
        private bool ended;

        public TransactionContext()
        {
            state = ContextContainer.Current.Transactions;
            state.Enter();
        }

        public void Commit()
        {
            if (ended)
            {
                throw new InvalidOperationException("This transaction context has already ended.");
            }
            ended = true;
            state.Leave(true);
        }

        public void Rollback()
        {
            if (ended)
            {
                return;
            }
            ended = true;
            state.Leave(false);
        }

        public void Dispose()
        {
            Rollback();
        }

        /// <summary>
        /// Submits the pending changes of every unit of work enlisted in the current scope.
        /// </summary>
        public static void SubmitChanges()
        {
            ContextContainer.Current.Transactions.SubmitChanges();
        }
    }

    /// <summary>
    /// The transaction state of one request or scope, kept by its ContextContainer.
    /// </summary>
    internal class TransactionState : IDisposable
    {
        private class Entry
        {
            public IUnitOfWork UnitOfWork;
            public DbTransaction Transaction;
            public bool OpenedHere;
        }

        private readonly List<IUnitOfWork> enlisted = new List<IUnitOfWork>();
        private readonly List<Entry> active = new List<Entry>();
        private int depth;
        private bool doomed;

        public void Enlist(IUnitOfWork unitOfWork)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException("unitOfWork");
            }
            if (enlisted.Contains(unitOfWork))
            {
                return;
            }
            enlisted.Add(unitOfWork);
            if (depth > 0)
            {
                Begin(unitOfWork);
            }
        }

        public void Enter()
        {
            depth++;
            if (depth > 1)
            {
                return;
            }
            doomed = false;
            try
            {
                foreach (var unitOfWork in enlisted.ToArray())
                {
                    Begin(unitOfWork);
                }
            }
            catch
            {
                End(false);
                depth = 0;
                throw;
            }
        }

        public void Leave(bool commit)
        {
            if (depth == 0)
            {
                return;
            }
            if (!commit)
            {
                doomed = true;
            }
            depth--;
            if (depth > 0)
            {
                return;
            }
            if (commit && doomed)
            {
                End(false);
                throw new InvalidOperationException("The transaction was rolled back by an inner transaction context.");
            }
            End(commit);
        }

        public void SubmitChanges()
        {
            foreach (var unitOfWork in enlisted.ToArray())
            {
                unitOfWork.SubmitChanges();
            }
        }

        private void Begin(IUnitOfWork unitOfWork)
        {
            var connection = unitOfWork.Connection;
            var entry = new Entry { UnitOfWork = unitOfWork };
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
                entry.OpenedHere = true;
            }
            try
            {
                entry.Transaction = connection.BeginTransaction();
                unitOfWork.Transaction = entry.Transaction;
            }
            catch
            {
                if (entry.OpenedHere)
                {
                    connection.Close();
                }
                throw;
            }
            active.Add(entry);
        }

        /// <summary>
        /// Commits or rolls back every active transaction. When a commit fails the remaining ones
        /// are rolled back and the first failure is thrown.
        /// </summary>
        private void End(bool commit)
        {
            Exception failure = null;
            foreach (var entry in active)
            {
                try
                {
                    if (commit && failure == null)
                    {
                        entry.Transaction.Commit();
                    }
                    else
                    {
                        entry.Transaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    if (failure == null)
                    {
                        failure = ex;
                    }
                }
                finally
                {
                    entry.UnitOfWork.Transaction = null;
                    entry.Transaction.Dispose();
                    if (entry.OpenedHere)
                    {
                        entry.UnitOfWork.Connection.Close();
                    }
                }
            }
            active.Clear();
            if (failure != null && commit)
            {
                throw failure;
            }
        }

        /// <summary>
        /// The scope is ending: whatever is still open is rolled back.
        /// </summary>
        public void Dispose()
        {
            if (active.Count > 0)
            {
                End(false);
            }
            depth = 0;
            enlisted.Clear();
        }
    }
}
