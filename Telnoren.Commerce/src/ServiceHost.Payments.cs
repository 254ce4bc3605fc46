/*
 * Reconciles stored payment records with the payment method implementations the container can
 * create, matching them by method name. For a match whose redirect flag differs, the stored record
 * is updated. Entries reported as added become new, disabled payments with zero fee changes.
 * Entries reported as deleted are removed through a new payment object that carries only the
 * method name. Each save goes through EditorBehavior, one call per record.
 */
using System.Linq;
using Telnoren.Collections;
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Contexts.Payments;
using Telnoren.Domain;
using Telnoren.IoC;

namespace Telnoren.Commerce
{
    public partial class ServiceHost : IEditor, IVistor
    {
        public void SyncPayments()
        {
            var storedPayments = Telnoren.Commerce.Contexts.Payments.VistorBehavior.QueryPayments(this)
                .Select(i => new
                {
                    MethodName = i.MethodName,
                    HeadLine = i.HeadLine,
                    IsRedirect = i.IsRedirect
                });
            // IsRedirect is true for every installed method that does not implement
            // IDirectPaymentMethod.
            var installedMethods = ObjectContainer.CreateInstances<IPaymentMethod>().Select(i => new
            {
                MethodName = i.Name,
                HeadLine = i.HeadLine,
                IsRedirect = !(i is IDirectPaymentMethod)
            });
            var result = storedPayments.Compare(installedMethods, (stored, installed) => stored.MethodName == installed.MethodName
                , (stored, installed) =>
                {
                    if (stored.IsRedirect != installed.IsRedirect)
                    {
                        // The projection holds only copies, so the tracked payment entity is
                        // queried again by name before it is changed.
                        var item = Telnoren.Commerce.Contexts.Payments.VistorBehavior.QueryPayments(this).Where(i => i.MethodName == stored.MethodName).FirstOrDefault();
                        item.IsRedirect = installed.IsRedirect;
                        EditorBehavior.Put(this, item);
                    }
                });

            foreach (var added in result.Added)
            {
                var item = Telnoren.IoC.ObjectContainer.CreateInstance<IPayment>();
                item.MethodName = added.MethodName;
                item.HeadLine = added.HeadLine;
                item.IsRedirect = added.IsRedirect;
                // New payments start disabled with zero percent and amount change, so an editor
                // must enable them before use.
                item.PercentChange = 0;
                item.AmountChange = 0;
                item.IsEnable = false;
                EditorBehavior.Post(this, item);
            }

            foreach (var deleted in result.Deleted)
            {
                // The delete carries only MethodName; matching it to a stored record is left to
                // EditorBehavior.Delete.
                var item = Telnoren.IoC.ObjectContainer.CreateInstance<IPayment>();
                item.MethodName = deleted.MethodName;
                EditorBehavior.Delete(this, item);
            }
        }
    }
}
