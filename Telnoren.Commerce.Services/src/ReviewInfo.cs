using System;
using Telnoren.Commerce;
using Telnoren.Connect;
using Telnoren.Commerce.Orders;

namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// A customer's rating and remark on a product, linked to the customer and to the order it came
    /// from.
    /// </summary>
    public class ReviewInfo
    {
        private int id;
        /// <summary>
        /// Id of Review
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private StarLevel rate;
        /// <summary>
        /// Rate of Review
        /// </summary>
        public StarLevel Rate
        {
            get { return rate; }
            set { rate = value; }
        }
        private string remark;
        /// <summary>
        /// Remark of Review
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }
        /// <summary>
        /// Plain DateTime, so the time zone is whatever the caller stored.
        /// </summary>
        private DateTime createDate;
        /// <summary>
        /// CreateDate of Review
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }
        /// <summary>
        /// Unpublished reviews can still be held here, so display code has to check this flag.
        /// </summary>
        private bool isPublished;
        /// <summary>
        /// Is the Review Published
        /// </summary>
        public bool IsPublished
        {
            get { return isPublished; }
            set { isPublished = value; }
        }
        private ICustomer customer;
        /// <summary>
        /// Customer for Review
        /// </summary>
        public  ICustomer Customer
        {
            get { return customer; }
            set { customer = value; }
        }
        /// <summary>
        /// Can tie the review to a purchase; it is stored as the caller set it.
        /// </summary>
        private IOrder order;
        /// <summary>
        /// Order for Review
        /// </summary>
        public IOrder Order
        {
            get { return order; }
            set { order = value; }
        }
    }
}
