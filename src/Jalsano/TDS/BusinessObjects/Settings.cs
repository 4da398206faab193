/*
 * Holds settings records: the deductor's TAN and category for a quarter, the tax sections of each
 * form, the default payment mode with per-quarter and per-month locks, a user's features, the
 * received quarterly statement status and a company branch's code and parent name.
 */
using System;
using System.Collections.Generic;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    public class Deductor
    {
        /// <summary>
        /// A new deductor has an empty TAN and CategoryCode rather than null. Its other values
        /// start at their defaults, such as 0 for StatusID.
        /// </summary>
        public Deductor()
        {
            TAN = CategoryCode = string.Empty;
        }

        public Quarter Quarter { get; set; }
        public int StatusID { get; set; }
        public int DeductorTypeID { get; set; }
        public string CategoryCode { get; set; }
        public string TAN { get; set; }
    }

    public class TaxSections
    {
        public int SectionId { get; set; }
        public FormType FormType { get; set; }
        public string TaxName { get; set; }
        public string SectionName { get; set; }
        public string ShortDesc { get; set; }
        public string Description { get; set; }
    }

    public class DefaultSettings
    {
        public ModeOfPayment ModeOfPayment { get; set; }
        /// <summary>
        /// Each quarter has its own lock flag, while month locks are kept together as one string in
        /// LockedMonths.
        /// </summary>
        public bool LockQ1 { get; set; }
        public bool LockQ2 { get; set; }
        public bool LockQ3 { get; set; }
        public bool LockQ4 { get; set; }
        public string LockedMonths { get; set; }
    }

    public class UserRoles
    {
        /// <summary>
        /// Features starts as an empty list, so a caller can add to it or loop over it without a
        /// null check.
        /// </summary>
        public UserRoles()
        {
            Features = new List<UserFeature>();
        }

        public List<UserFeature> Features { get; set; }
    }

    public class UserFeature
    {
        public string FeatureName { get; set; }
        public bool IsAssigned { get; set; }
    }

    /// <summary>
    /// The quarterly statement status received for a return: '%'-separated records of
    /// '^'-separated fields.
    /// </summary>
    public class QSSData
    {
        /// <summary>
        /// The status is kept as one unparsed string; splitting it into records and fields is not
        /// done here.
        /// </summary>
        public string QSSRecord { get; set; }
        public DateTime LastReceivedDate { get; set; }
    }
}

namespace Jalsano.TDS.BusinessObjects.Company
{
    public class CompanyBranch
    {
        public string Code { get; set; }
        public string ParentBranchName { get; set; }
    }
}

namespace Jalsano.TDS.BusinessObjects.Grid
{
}
