/*
 * Models the product licence as one set of granted Access values per financial year. License holds
 * a single Features, whose year indexer creates and stores an empty Feature the first time a year
 * is read. Each Feature's AccessControls keeps a set in which assigning true adds an access and
 * assigning false removes it. A year or access that was never granted therefore reads false
 * instead of failing. Both the year table and each set are locked on every access, so concurrent
 * requests can read and change them.
 */
using System.Collections.Generic;

namespace Jalsano.WebLicense
{
    /// <summary>
    /// The features and screens a licence can grant.
    /// </summary>
    public enum Access
    {
        Challan,
        ChallanPayment,
        ChallanVerificationStatus,
        Scheduling,
        AuditTrail,
        IBIntegration,
        UCO,
        SBJK,
        SBP,
        Corp,
        Exception,
        Form24Q,
        Form26Q,
        Form27Q,
        Form27EQ,
        F27ECHA_Chlln_AccOffFEcheck,
        TchingCDF_Challn_Recon_ChkDEFltRec_NPltBgCorr_AccOffQuoFeCheck_16ADataGen,
        Reporting_RAddr_ErrRep_CDP_Reconcile
    }

    /// <summary>
    /// The product's licence, by financial year. Nothing here grants a feature: a year or a
    /// control that was never granted reads false.
    /// </summary>
    public class License
    {
        private readonly Features _features = new Features();

        public Features Features
        {
            get { return _features; }
        }
    }

    public class Features
    {
        /// <summary>
        /// Keyed by the financial year as given, for example 2024; any int is accepted.
        /// </summary>
        private readonly Dictionary<int, Feature> _years = new Dictionary<int, Feature>();

        public Feature this[int financialYear]
        {
            get
            {
                lock (_years)
                {
                    Feature feature;
                    // Even a read adds the missing year, so a lookup changes the dictionary, which
                    // is why the getter takes the lock.
                    if (!_years.TryGetValue(financialYear, out feature))
                    {
                        feature = new Feature();
                        _years[financialYear] = feature;
                    }
                    return feature;
                }
            }
        }
    }

    public class Feature
    {
        private readonly AccessControls _accessControls = new AccessControls();

        public AccessControls AccessControls
        {
            get { return _accessControls; }
        }
    }

    public class AccessControls
    {
        private readonly HashSet<Access> _granted = new HashSet<Access>();

        public bool this[Access access]
        {
            get
            {
                lock (_granted)
                {
                    // Gives false for an access that was never set, and for one last set to false.
                    return _granted.Contains(access);
                }
            }
            set
            {
                lock (_granted)
                {
                    // Adding an access that is already granted, or removing one that is not,
                    // changes nothing, so assigning the same value twice is harmless.
                    if (value)
                    {
                        _granted.Add(access);
                    }
                    else
                    {
                        _granted.Remove(access);
                    }
                }
            }
        }
    }
}
