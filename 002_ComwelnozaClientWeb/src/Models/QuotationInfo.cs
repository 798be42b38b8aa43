/*
 * Extends the database quotation entity with display values: formatted date strings, history text,
 * detail rows, operator names, attachment count and tax info. All members are plain get/set
 * storage, and the empty constructor sets none of them, so both detail lists start null.
 */
using Com._welnoza.ClientWeb.Model;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class QuotationInfo : Com._welnoza.ClientWeb.Database.Quotation
    {
        private string _history;
        private string _created_time_str;
        private string _quotation_date_str;
        private List<QuotationDetailModel> _details;
        private IEnumerable<string> _operator;
        private int _attachmentNumber;

        private string _taxinfo;

        public string History { get => _history; set => _history = value; }
        public string QuotationDateString { get => _quotation_date_str; set => _quotation_date_str = value; }
        public string CreatedTimeString { get => _created_time_str; set => _created_time_str = value; }
        public List<QuotationDetailModel> Details { get => _details; set => _details = value; }
        public IEnumerable<string> Operator { get => _operator; set => _operator = value; }
        public int AttachmentNumber { get => _attachmentNumber; set => _attachmentNumber = value; }
        public string TaxInfo { get => _taxinfo; set => _taxinfo = value; }
        /// <summary>
        /// An auto-property beside Details, typed on the Model namespace's QuotationDetails rather
        /// than QuotationDetailModel, so the two lists are filled independently.
        /// </summary>
        public List<Com._welnoza.ClientWeb.Model.QuotationDetails> QuotationDetails { get; set; }

        #region "็ĄŦï§čĻåŠïŋ― + "s
        public QuotationInfo() : base()
        {
        }
    }
}
#endregion
