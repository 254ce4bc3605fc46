/*
 * Adds, updates and deletes brands for an editor. Each method does its work inside its own
 * TransactionContext: it resolves the brand repository, runs any checks, writes, and then commits.
 * Any exception rolls the transaction back and is rethrown. Post and Put first query the stored
 * brands for a clashing name, so a duplicate is refused before the repository writes anything.
 */
using System.Data;
using System.Linq;

namespace Telnoren.Commerce.Contexts.Brands
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Adds a brand. Brand names are unique: a name already in use throws
        /// DuplicateNameException before anything is written.
        /// </summary>
        public static void Post(this IEditor actor, IBrand brand)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>();
                    // Any match by name rejects the new brand, because it has no stored row of its
                    // own yet to exclude.
                    if (repo.Brands.Any(i => i.Name == brand.Name))
                    {
                        throw new DuplicateNameException(brand.Name);
                    }
                    repo.Post(brand);
                    context.Commit();
                }
                catch
                {
                    // The duplicate-name exception also comes through here. It is rethrown with
                    // its original stack once the rollback is done.
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates a brand; the name may stay as it is but must not be another brand's.
        /// </summary>
        public static void Put(this IEditor actor, IBrand brand)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>();
                    // Leaving out the brand's own Id lets an unchanged name pass. For example,
                    // brand 3 keeping its name is fine, but brand 3 taking brand 5's name throws.
                    if (repo.Brands.Any(i => i.Name == brand.Name && i.Id != brand.Id))
                    {
                        throw new DuplicateNameException(brand.Name);
                    }
                    repo.Put(brand);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Same commit-or-rollback pattern as Post.
        /// </summary>
        public static void Delete(this IEditor actor, IBrand brand)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>();
                    // No check is made before deleting, so whatever the repository refuses
                    // surfaces through the catch.
                    repo.Delete(brand);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }
    }
}
