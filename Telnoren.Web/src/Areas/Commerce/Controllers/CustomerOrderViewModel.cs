/*
 * Carries one customer order for display: its id, quantity and total, plus its date, status and a
 * detail link that are already strings. Each property only reads or writes its private field, with
 * no checks, so nulls and any numbers pass straight through.
 */
namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class CustomerOrderViewModel
    {
        int id;
        int quantity;
        decimal total;
        /// <summary>
        /// The date is kept as text, so any formatting is done wherever the model is filled, not
        /// here.
        /// </summary>
        string orderDate;
        string orderStatus;
        /// <summary>
        /// Holds a ready-made link; nothing in this class builds it or checks it.
        /// </summary>
        string detailUrl;

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public int Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                quantity = value;
            }
        }

        public decimal Total
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
            }
        }

        public string OrderDate
        {
            get
            {
                return orderDate;
            }
            set
            {
                orderDate = value;
            }
        }

        public string OrderStatus
        {
            get
            {
                return orderStatus;
            }
            set
            {
                orderStatus = value;
            }
        }

        public string DetailUrl
        {
            get
            {
                return detailUrl;
            }
            set
            {
                detailUrl = value;
            }
        }
    }
}
