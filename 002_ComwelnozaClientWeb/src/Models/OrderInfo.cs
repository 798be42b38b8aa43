/*
 * Extends the database order entity with values for display: preformatted date strings, status and
 * payment descriptions, factory split figures, workflow step data and the current step's
 * assignees. Every member is plain get/set storage over a backing field, an auto-property or a
 * public field, so nothing is computed here and callers must fill the values after loading the
 * order. Only Factories gets a value at construction, so the other reference-type members start
 * null and must be checked or assigned before use.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Inherits every member of the database Order, so one instance carries both the stored record
    /// and its derived display data.
    /// </summary>
    public class OrderInfo : Com._welnoza.ClientWeb.Database.Order
    {
        #region "ĀW§O"
        /// <summary>
        /// Backing fields for the properties below; several have names unlike their property, e.g.
        /// _currentStepCssClass sits behind Css and _statusName behind StatusDescription.
        /// </summary>
        private string _history;
        private string _currentStepCssClass;
        private string _statusName;
        private string _paymentStatusName;
        private string _transactionDateString;
        private string _createdTimeString;
        private string _completionDateString;
        private string _payment;
        /// <summary>
        /// Nullable, unlike the F-prefixed amounts below, which read 0 when never set.
        /// </summary>
        private decimal? _unpaid;
        private string _expectDeliveryDateString;
        private List<SimpleItemList> _attachments;
        private string _factoryNo;
        private string _factoryName;
        private int _orderFactoryNo;
        private string _firstPaymentType;
        /// <summary>
        /// These decimals default to 0 rather than null, so an unset factory figure reads the same
        /// as a real zero.
        /// </summary>
        private decimal _fNumber;
        private decimal _fPrice;
        private decimal _fAmount;
        private string _fMemo;
        private string _factoryPaymentStatus;
        private List<OrderFactoryModel> _factories;
        /// <summary>
        /// Held as an int rather than a bool, and reads 0 until assigned.
        /// </summary>
        private int _hasWorkFlow;
        private IEnumerable<string> _operator;
        private int _attachmentNumber;
        private string _aging;
        private string _customerFlagColor;
        private string _customerCategoryName;
        /// <summary>
        /// Nullable, so an unset due day stays null rather than 0.
        /// </summary>
        private int? _dueDay;
        /// <summary>
        /// The current step's user and co-workers are held as User objects, while
        /// CurrentStepCooperatorsName is a separate string that nothing here derives from the list.
        /// </summary>
        private User _currentStepUser;
        private List<User> _currentStepCooperators;
        private string _currentStepCooperatorsName;
        private bool _isMainOperator;
        private string _taxinfo;
        #endregion

        public string History { get => _history; set => _history = value; }
        public string Css { get => _currentStepCssClass; set => _currentStepCssClass = value; }
        public string StatusDescription { get => _statusName; set => _statusName = value; }
        public string PaymentStatusDescription { get => _paymentStatusName; set => _paymentStatusName = value; }
        public string TransactionDateString { get => _transactionDateString; set => _transactionDateString = value; }
        public string CreatedTimeString { get => _createdTimeString; set => _createdTimeString = value; }
        public string CompletionDateString { get => _completionDateString; set => _completionDateString = value; }
        public string Payment { get => _payment; set => _payment = value; }
        public decimal? Unpaid { get => _unpaid; set => _unpaid = value; }
        public string ExpectDeliveryDateString { get => _expectDeliveryDateString; set => _expectDeliveryDateString = value; }
        public List<SimpleItemList> Attachments { get => _attachments; set => _attachments = value; }
        /// <summary>
        /// Auto-properties without backing fields; they start null because the constructor does not
        /// set them.
        /// </summary>
        public List<JSOrderWorkFlow> steps { get; set; }
        public List<SimpleItemList> OrderMemos { get; set; }
        public String QueryURL { get; set; }
        public String WorkFlowName { get; set; }
        public string TaxInfo { get => _taxinfo; set => _taxinfo = value; }      
        public string CustomrFullName { get; set; }
        public string FactoryNo { get => _factoryNo; set => _factoryNo = value; }
        public string FactoryName { get => _factoryName; set => _factoryName = value; }
        public int OrderFactoryNo { get => _orderFactoryNo; set => _orderFactoryNo = value; }
        public string FirstPaymentType { get => _firstPaymentType; set => _firstPaymentType = value; }
        public decimal FNumber { get => _fNumber; set => _fNumber = value; }
        public decimal FPrice { get => _fPrice; set => _fPrice = value; }
        public decimal FAmount { get => _fAmount; set => _fAmount = value; }
        public string FMemo { get => _fMemo; set => _fMemo = value; }
        public string FactoryPaymentStatus { get => _factoryPaymentStatus; set => _factoryPaymentStatus = value; }
        public List<OrderFactoryModel> Factories { get => _factories; set => _factories = value; }
        public List<OrderDetailModel> Details { get; set; }
        public int HasWorkFlow { get => _hasWorkFlow; set => _hasWorkFlow = value; }
        /// <summary>
        /// A public field, not a property, so it has no accessors and starts null.
        /// </summary>
        public List<Com._welnoza.ClientWeb.Model.OrderDetails> OrderDetails;
        public IEnumerable<string> Operator { get => _operator; set => _operator = value; }
        public int AttachmentNumber { get => _attachmentNumber; set => _attachmentNumber = value; }
        public string OrderAging { get => _aging; set => _aging = value; }
        public string CustomerFlagColor { get => _customerFlagColor; set => _customerFlagColor = value; }
        public string CustomerCategoryName { get => _customerCategoryName; set => _customerCategoryName = value; }
        public int? DueDay { get => _dueDay; set => _dueDay = value; }
        public User CurrentStepUser { get => _currentStepUser; set => _currentStepUser = value; }
        public List<User> CurrentStepCooperators { get => _currentStepCooperators; set => _currentStepCooperators = value; }
        public string CurrentStepCooperatorsName { get => _currentStepCooperatorsName; set => _currentStepCooperatorsName = value; }
        public bool IsMainOperator { get => _isMainOperator; set => _isMainOperator = value; }

        #region "įĄŧeŋß§O"
        /// <summary>
        /// Runs the base Order constructor first, then sets Factories to an empty list so callers
        /// can add factory rows without a null check; no other list is created.
        /// </summary>
        public OrderInfo() : base()
        {
            Factories = new List<OrderFactoryModel>();
        }
    }
}
#endregion
