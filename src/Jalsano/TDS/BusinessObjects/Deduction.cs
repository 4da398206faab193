using System;
using System.Collections.Generic;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// A deduction (one part payment of it) as linked to a challan, or the master-parking
    /// figures of a month.
    /// </summary>
    public class Deduction
    {
        public int DeductionID { get; set; }
        public int PartPaymentID { get; set; }
        public Quarter Quarter { get; set; }
        public double TotalAmount { get; set; }
        public double Amount { get; set; }
        public string AccountNo { get; set; }
    }

    /// <summary>
    /// A row of the unlinked deductions list; RecordCount is the total of the whole search.
    /// </summary>
    public class BaseDeduction
    {
        public int DeductionID { get; set; }
        public int PartPaymentID { get; set; }
        public int DeductionSerialNo { get; set; }
        public string DeducteeName { get; set; }
        public string Quarter { get; set; }
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public double TaxDeducted { get; set; }
        public DateTime DeductedDate { get; set; }
        public int RecordCount { get; set; }
    }

    [Serializable]
    public class PartPayment
    {
        public int DeductionID { get; set; }
        public int PartPaymentID { get; set; }
        public int Quarter { get; set; }
    }

    public class DeductionLink
    {
        public int DeductionLinkID { get; set; }
        public Deduction Deduction { get; set; }
    }

    public class ChallanDeductionLink
    {
        public int BranchID { get; set; }
        public Challan Challan { get; set; }
        public List<DeductionLink> DeductionLinks { get; set; }
    }

    /// <summary>
    /// Sums of selected or linked deductions. IsSectionSame and IsDeducteeCodeSame are "-1" when
    /// the deductions are mixed.
    /// </summary>
    public class DeductionAmount
    {
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public string IsSectionSame { get; set; }
        public string IsDeducteeCodeSame { get; set; }
    }
}
