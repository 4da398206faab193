/*
 * Defines the record of one challan, which holds its tax heads and totals, its payment, bank and
 * cheque details, its link state to deductions and one audit entry. It also defines the enums for
 * payment mode, audit action, record status and deductee type. A new Challan or Audit is set up by
 * its constructor only, and nothing here checks or keeps in step any of the values.
 */
using System;
using Jalsano.Framework;
using Jalsano.Framework.Utils;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// A tax payment of a branch for one form and quarter.
    /// </summary>
    public class Challan
    {
        /// <summary>
        /// A new challan starts with ChallanID -1 and the text flags "N" and "False". Every string
        /// set here is empty rather than null, and both dates set here are Common.DefaultDate.
        /// LastBankChallanNumber, LastTransferVoucherNumber and TransactionReferenceNumber stay
        /// null, and DateOfDebit and LastChallanPaidDate stay DateTime.MinValue.
        /// </summary>
        public Challan()
        {
            ChallanID = -1;
            IsNillChallan = "N";
            BankChallanNumber = ChequeNumber = ChequeDrawnOn = string.Empty;
            TransferVoucherNumber = TVReceiptNo = string.Empty;
            SectionName = BankBSRCode = CINStatus = string.Empty;
            IsLinked = "False";
            ChallanPaidDate = ChequeDate = Common.DefaultDate;
            // A fresh Audit means a new challan's ChallanAudit is not null and its remarks are
            // empty.
            ChallanAudit = new Audit();
        }

        public int ChallanID { get; set; }
        public int BranchID { get; set; }
        public FormType FormType { get; set; }
        public Quarter Quarter { get; set; }
        public int ChallanSerialNo { get; set; }
        public int EReturnID { get; set; }
        public int LinkDeductionCount { get; set; }
        /// <summary>
        /// This flag is text, "N" on a new challan, not a bool.
        /// </summary>
        public string IsNillChallan { get; set; }
        public int IsUpdateChallan { get; set; }
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public double Interest { get; set; }
        public double Penalty { get; set; }
        public double Others { get; set; }
        public double Fee { get; set; }
        public double TotalChallanAmount { get; set; }
        public double LastTotalChallanAmount { get; set; }
        public double TotalDedAmount { get; set; }
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public int MinorHead { get; set; }
        public ModeOfPayment ModeOfPayment { get; set; }
        public string BankChallanNumber { get; set; }
        public string LastBankChallanNumber { get; set; }
        public DateTime ChallanPaidDate { get; set; }
        public DateTime LastChallanPaidDate { get; set; }
        public string ChequeNumber { get; set; }
        public DateTime ChequeDate { get; set; }
        public string ChequeDrawnOn { get; set; }
        public string TransferVoucherNumber { get; set; }
        public string LastTransferVoucherNumber { get; set; }
        public string TVReceiptNo { get; set; }
        public int BankID { get; set; }
        public int LastBankID { get; set; }
        public string BankBSRCode { get; set; }
        public bool IsCompany { get; set; }
        public DateTime DateOfDebit { get; set; }
        public string TransactionReferenceNumber { get; set; }
        /// <summary>
        /// This flag is text, "False" on a new challan, not a bool, so a check must compare
        /// strings.
        /// </summary>
        public string IsLinked { get; set; }
        public string CINStatus { get; set; }
        public Audit ChallanAudit { get; set; }
    }

    /// <summary>
    /// An audit-trail entry. TransStatus 0 means no entry.
    /// </summary>
    public class Audit
    {
        /// <summary>
        /// Only AuditRemarks is set, to an empty string. TransStatus stays 0, which the summary
        /// reads as no entry, and AuditDate stays DateTime.MinValue.
        /// </summary>
        public Audit()
        {
            AuditRemarks = string.Empty;
        }

        public DateTime AuditDate { get; set; }
        public AuditType AuditType { get; set; }
        /// <summary>
        /// This is a plain int, not the TransStatus enum, so it can hold 0, which no TransStatus
        /// member has.
        /// </summary>
        public int TransStatus { get; set; }
        public int RecordID { get; set; }
        public int UserID { get; set; }
        public string AuditRemarks { get; set; }
    }

    /// <summary>
    /// Modes of payment, in the order the screens list them: the third entry is the book
    /// transfer that only government deductors use.
    /// </summary>
    public enum ModeOfPayment
    {
        [HumanReadable("None")]
        None = 0,
        [HumanReadable("Over The Counter")]
        OTC = 1,
        /// <summary>
        /// BT is stored as 3 and SBT as 2, so the number kept for a mode follows these values.
        /// Enum.GetValues lists them by value (None, OTC, SBT, BT), not in the order declared here.
        /// </summary>
        [HumanReadable("Book Transfer")]
        BT = 3,
        [HumanReadable("Electronic (SBT)")]
        SBT = 2
    }

    public enum AuditType
    {
        INSERT = 1,
        MODIFY = 2,
        Deletion = 3,
        ModificationApprove = 4,
        DeleteApprove = 5
    }

    /// <summary>
    /// No member has the value 0 or 2.
    /// </summary>
    public enum TransStatus
    {
        Pending = 1,
        Rejected = 3,
        TobeDeleted = 4,
        Deleted = 5
    }

    public enum TransactionStatus
    {
        Create = 1,
        ModificationApprove = 2,
        Reject = 3,
        Delete = 4,
        Deleted = 5,
        Modification = 6,
        /// <summary>
        /// AttachedToChallan has the same value, 2, as ModificationApprove, so the two are equal. A
        /// stored 2 converts back to whichever of the two names the runtime picks.
        /// </summary>
        AttachedToChallan = 2
    }

    public enum CompanyProprietorInd
    {
        Company = 1,
        NonCompany = 2
    }
}
