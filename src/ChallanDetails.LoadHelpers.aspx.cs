/*
 * Page-load helpers for a challan-entry page. They check that the selected branch has a deductor
 * for the current quarter, fill the nature-of-payment and mode-of-payment drop-downs, bind one
 * page of challans to a repeater, and reset, lock or recolour the entry fields. They also switch
 * the save and link buttons according to e-return status and access rights. The helpers share the
 * page fields _quarter, _formType and formType, the session's SelectedBranchID and FinYear, and
 * several hidden fields. LoadTaxSection filters sections with the _quarter value it receives and
 * only then resets _quarter from the encrypted "Quarter" query string. ClearFields expects the
 * drop-downs to be bound already, because it selects their index 0 placeholders.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework.Utils;
using Jalsano.Framework;
using Jalsano.Framework.Exceptions;
using System.Collections.Generic;
using Jalsano.TDS.BusinessLayer;
using Jalsano.Framework.ExceptionManagement;
using Jalsano.TDS.Facade;
using Jalsano;
using System.Data.SqlClient;
using AjaxControlToolkit;
using Jalsano.WebLicense;

public partial class ChallanDetails : BasePage
{
    #region "PageLoad"
    /// <summary>
    /// Check IsDeductorAvailable Function for check and go to DeductorForm
    /// </summary>
    private void IsDeductorAvailable()
    {
        // Becomes true only when at least one deductor's Quarter equals _quarter; if none matches,
        // the check after the loop redirects to the deductor page.
        bool IsDeductor = false;
        // Fetches every deductor record for the branch chosen in the session; the quarter is
        // matched in the loop below, not by this call.
        List<Deductor> deductors = new ChallanFacade().IsDeductorAvailable(SessionHelper.Current.SelectedBranchID);
        if (deductors.Count == 0)
        {
            // No deductor at all for the branch, so the user is sent to create one; the
            // single-argument Redirect ends the response, so the loop is not reached.
            Response.Redirect("~/Deductor/Deductor.aspx");
        }
        else
        {

            foreach (Deductor deductor in deductors)
            {
                // Each matching deductor rebinds the mode-of-payment lists, so if several records
                // share the quarter the last one's StatusID decides the lists.
                if (deductor.Quarter == _quarter)
                {
                    IsDeductor = true;
                    // StatusID 1 passes true, which keeps the third mode-of-payment entry; any
                    // other status removes it and disables the TV receipt search controls.
                    if (deductor.StatusID == 1)
                    {
                        LoadModeOfPayment(true);
                    }
                    else
                    {
                        LoadModeOfPayment(false);
                    }
                }
            }
        }
        // Reached only when deductors exist but none is for this quarter.
        if (IsDeductor == false)
        {
            Response.Redirect("~/Deductor/Deductor.aspx");
        }
    }
    /// <summary>
    /// Load Tax Section
    /// </summary>
    private void LoadTaxSection()
    {
        WriteToFile("=== START LoadTaxSection() ====");
        List<TaxSections> taxsections;
        WriteToFile("Before GetDeductorDetail()");
        int deductorTypeId = new DeductorFacade().GetDeductorDetail(SessionHelper.Current.SelectedBranchID, (int)_formType, _quarter).DeductorTypeID;
        WriteToFile("After GetDeductorDetail()");
        WriteToFile("Before GetTaxSections()");
        // Starting list for the three section drop-downs; the blocks below prune it by financial
        // year, quarter and form type before binding.
        taxsections = new DeductionFacade().GetTaxSections(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter);
        WriteToFile("After GetTaxSections()");
        #region "From 2012"
        WriteToFile("LoadTaxSection() = Step 1");
        // For FinYear 2012 or earlier, sections 25, 23 and 24 are removed; for later years only 23
        // and 24 are removed. For example, FinYear 2013 keeps section 25 and FinYear 2012 drops
        // it.
        if (SessionHelper.Current.FinYear.ConvertToInt() <= 2012)
        {
            // FindIndex returns -1 when the section is absent, so the guard avoids RemoveAt(-1);
            // only the first match is removed, so a duplicated SectionId would leave a second copy
            // in the list.
            if (taxsections.FindIndex(item => item.SectionId == 25) > -1)
            {
                taxsections.RemoveAt(taxsections.FindIndex(item => item.SectionId == 25));
            }
            if (taxsections.FindIndex(item => item.SectionId == 23) > -1)
            {
                taxsections.RemoveAt(taxsections.FindIndex(item => item.SectionId == 23));
            }
            if (taxsections.FindIndex(item => item.SectionId == 24) > -1)
            {
                taxsections.RemoveAt(taxsections.FindIndex(item => item.SectionId == 24));
            }
        }
        else
        {
            if (taxsections.FindIndex(item => item.SectionId == 23) > -1)
            {
                taxsections.RemoveAt(taxsections.FindIndex(item => item.SectionId == 23));
            }
            if (taxsections.FindIndex(item => item.SectionId == 24) > -1)
            {
                taxsections.RemoveAt(taxsections.FindIndex(item => item.SectionId == 24));
            }
        }
        #endregion

        #region "Q1, Q2 of 2012,2013,2014"
        WriteToFile("LoadTaxSection() = Step 2");
        // Both parts must hold: the Quarter enum's underlying value is 2 or less and FinYear is
        // 2014 or earlier. Form26 then loses 4DA and 4BA, Form27 loses only 4BA, and other forms
        // are untouched.
        if (System.Convert.ToInt32(_quarter) <= 2 && System.Convert.ToInt32(SessionHelper.Current.FinYear) <= 2014)
        {
            if (_formType == FormType.Form26)
            {
                if (taxsections.FindIndex(item => item.TaxName == "4DA") > -1)
                {
                    taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "4DA"));
                }
                if (taxsections.FindIndex(item => item.TaxName == "4BA") > -1)
                {
                    taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "4BA"));
                }
            }
            else
                if (_formType == FormType.Form27)
                {
                    if (taxsections.FindIndex(item => item.TaxName == "4BA") > -1)
                    {
                        taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "4BA"));
                    }

                }
        }
        #endregion

        #region "Up to 2014"
        WriteToFile("LoadTaxSection() = Step 3");
        // For FinYear 2014 or earlier, Form26 drops 92D and LBB and Form27 drops LBB. From 2015
        // these codes stay in the list.
        if (Convert.ToInt32(SessionHelper.Current.FinYear) <= 2014)
        {
            if (_formType == FormType.Form26)
            {
                if (taxsections.FindIndex(item => item.TaxName == "92D") > -1)
                {
                    taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "92D"));
                }
                if (taxsections.FindIndex(item => item.TaxName == "LBB") > -1)
                {
                    taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "LBB"));
                }
            }
            else
                if (_formType == FormType.Form27)
                {
                    if (taxsections.FindIndex(item => item.TaxName == "LBB") > -1)
                    {
                        taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "LBB"));
                    }

                }
        }
        #endregion

        #region "From 2017"
        WriteToFile("LoadTaxSection() = Step 4");
        // 4IC is hidden for Form26 when FinYear is below 2017, so it first appears for 2017. Other
        // forms keep it in every year.
        if (SessionHelper.Current.FinYear.ConvertToInt() < 2017)
        {
            if (_formType == FormType.Form26)
            {
                if (taxsections.FindIndex(item => item.TaxName == "4IC") > -1)
                {
                    taxsections.RemoveAt(taxsections.FindIndex(item => item.TaxName == "4IC"));
                }
            }
        }
        #endregion
        WriteToFile("LoadTaxSection() = Step 5");
        // Deferred query that each DataBind below enumerates again; taxsections is not changed
        // after this point, so all three lists get the same items. Form27E rows show SectionName
        // plus Description. Other rows show TaxName plus ShortDesc, falling back to Description
        // when ShortDesc is empty; for example TaxName "4DA" with an empty ShortDesc becomes "4DA
        // - " followed by the Description.
        var q = from ts in taxsections
                select new
                {
                    SectionID = ts.SectionId,
                    TaxName = ts.FormType != FormType.Form27E ? ts.ShortDesc == string.Empty ? ts.TaxName + " - " + ts.Description : ts.TaxName + " - " + ts.ShortDesc : ts.SectionName + " - " + ts.Description
                };
        WriteToFile("LoadTaxSection() = Step 6");
        cmbNatureOfPayment.DataSource = q;
        cmbNatureOfPayment.DataValueField = "SectionID";
        cmbNatureOfPayment.DataTextField = "TaxName";
        cmbNatureOfPayment.DataBind();
        // The placeholder is inserted after DataBind so it stays at index 0; ClearFields resets
        // this list by selecting index 0 and so relies on it.
        cmbNatureOfPayment.Items.Insert(0, new ListItem("Select", "-1"));
        cmbNatureOfPayment.SelectedIndex = 0;

        WriteToFile("LoadTaxSection() = Step 7");
        ddlSrchNatureofPayment.DataSource = q;
        ddlSrchNatureofPayment.DataValueField = "SectionID";
        ddlSrchNatureofPayment.DataTextField = "TaxName";
        ddlSrchNatureofPayment.DataBind();
        WriteToFile("LoadTaxSection() = Step 8");
        ddlSrchNatureofPayment.Items.Insert(0, new ListItem("Select", "-1"));
        ddlSrchNatureofPayment.SelectedIndex = 0;
        WriteToFile("LoadTaxSection() = Step 9");
        // The unlink filter list gets an "All" entry with value -1 instead of "Select", and its
        // selection is not reset here.
        cmbUnLinkDeductionSection.DataSource = q;
        cmbUnLinkDeductionSection.DataValueField = "SectionID";
        cmbUnLinkDeductionSection.DataTextField = "TaxName";
        WriteToFile("LoadTaxSection() = Step 10");
        cmbUnLinkDeductionSection.DataBind();
        cmbUnLinkDeductionSection.Items.Insert(0, new ListItem("All", "-1"));
        WriteToFile("LoadTaxSection() = Step 11");
        // This runs after all the filtering, so the filtering used the _quarter value in effect on
        // entry. A decrypted value other than the four quarter names leaves _quarter unchanged.
        string strQuarter = Decrypt_Query_String_Master(Request.QueryString["Quarter"]);
        WriteToFile("LoadTaxSection() = Step 12");
        switch (strQuarter)
        {
            case "Quarter1":
                this._quarter = Quarter.Quarter1;
                break;
            case "Quarter2":
                this._quarter = Quarter.Quarter2;
                break;
            case "Quarter3":
                this._quarter = Quarter.Quarter3;
                break;
            case "Quarter4":
                this._quarter = Quarter.Quarter4;
                break;
            default:
                break;
        }
        WriteToFile("LoadTaxSection() = Step 13");
        WriteToFile("=== END LoadTaxSection() ====");
    }
    /// <summary>
    /// Load Challan
    /// </summary>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <param name="sectionID"></param>
    /// <param name="modeofPayment"></param>
    /// <param name="ITFrom"></param>
    /// <param name="ITTo"></param>
    /// <param name="surchargeFrom"></param>
    /// <param name="surchargeTo"></param>
    /// <param name="eduCessfrm"></param>
    /// <param name="eduCessTo"></param>
    /// <param name="challandateFrm"></param>
    /// <param name="challandateTo"></param>
    private void LoadChallanPaged(int pageIndex, int pageSize, int sectionID, int modeofPayment, double ITFrom, double ITTo, double surchargeFrom, double surchargeTo, double eduCessfrm, double eduCessTo, DateTime challandateFrm, DateTime challandateTo)
    {

        // Search filters, paging, branch, form type and quarter go to the facade; the last
        // argument is true only when the hidden checker flag holds "1".
        List<Challan> challans = new ChallanFacade().GetChallansDetail(pageIndex, pageSize, SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter, sectionID, modeofPayment, ITFrom, ITTo, surchargeFrom, surchargeTo, eduCessfrm, eduCessTo, challandateFrm, challandateTo, hdnIsChecker.Value == "1");
        // The projection formats values for display. ChallanNumber falls back to the transfer
        // voucher number when the bank challan number is empty. Dates equal to Common.DefaultDate
        // become empty strings and a cheque number of "0" becomes empty. A TransStatus of 0 is
        // shown as AttachedToChallan.
        var tempchallans = (from challan in challans
                            select new
                            {
                                // SlNo copies the challan serial number and is the key of the
                                // final OrderBy, so rows appear in serial order whatever order the
                                // facade returns.
                                SlNo = challan.ChallanSerialNo,

                                ChallanID = challan.ChallanID,
                                ChallanSerialNo = challan.ChallanSerialNo,
                                IncomeTax = challan.IncomeTax,
                                Fee = challan.Fee,
                                Surcharge = challan.Surcharge,
                                EducationCess = challan.EducationCess,
                                Interest = challan.Interest,
                                Penalty = challan.Penalty,
                                Others = challan.Others,
                                TotalAmount = challan.TotalChallanAmount,
                                SectionID = challan.SectionID,
                                NatureOfPayment = challan.SectionName,
                                MinorHead = GetMinorHead(challan.MinorHead),
                                ModeOfPayment = challan.ModeOfPayment,
                                ChallanNumber = challan.BankChallanNumber != "" ? (challan.BankChallanNumber) : (challan.TransferVoucherNumber),
                                PaidDate = challan.ChallanPaidDate == Common.DefaultDate ? "" : challan.ChallanPaidDate.ToString("dd/MM/yyyy"),
                                ChequeNumber = (challan.ChequeNumber == "0") ? string.Empty : challan.ChequeNumber,
                                ChequeDate = challan.ChequeDate == Common.DefaultDate ? "" : challan.ChequeDate.ToString("dd/MM/yyyy"),
                                DrawnOn = challan.ChequeDrawnOn,
                                BankID = challan.BankID,
                                BankBSRCode = challan.BankBSRCode,
                                IsCompany = (challan.IsCompany) ? CompanyProprietorInd.Company.ToString() : CompanyProprietorInd.NonCompany.ToString(),
                                IsLinked = challan.IsLinked.Equals("True", StringComparison.OrdinalIgnoreCase) ? "Yes" : "No",
                                CINStatus = challan.CINStatus,
                                TransactionStatus = GetTransactionStatus(challan.ChallanAudit.TransStatus == 0 ? (int)TransactionStatus.AttachedToChallan : challan.ChallanAudit.TransStatus),
                            }).ToList().OrderBy(item => item.SlNo);
        // The repeater receives the ordered sequence; Count and Sum below enumerate it again, so
        // the sort runs each time.
        rptrChallan.DataSource = tempchallans;
        rptrChallan.DataBind();
        // Fewer than five challans on this page shrinks the navigation panel to 250; the height is
        // not set back here when more rows arrive.
        if (challans.Count < 5)
        {
            navPanel.Height = 250;
        }
        // Sums TotalAmount over the displayed rows; for example totals 1000 and 250.5 give
        // "ChallanTotal : Rs. 1250.5", and an empty page gives "ChallanTotal : NIL".
        lblChallanTotal.Text = "ChallanTotal : " + (tempchallans.Count() > 0 ? "Rs. " + tempchallans.Sum(item => item.TotalAmount).ToString() : "NIL");
    }
    /// <summary>
    /// Get Minor Head
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetMinorHead(int id)
    {

        string strminorhead = string.Empty;
        // Only minor heads 200 and 400 get a label; any other code, including 0, yields an empty
        // string in the grid.
        switch (id)
        {
            case 200:
                strminorhead = "200-Payable by Taxpayer";
                break;
            case 400:
                strminorhead = "400-Regular Assessment (Raised by I. T, Dept.)";
                break;
            default:
                break;
        }
        return strminorhead;
    }
    /// <summary>
    /// Load ModeOfPayment
    /// </summary>
    /// <param name="IsGovernment"></param>
    private void LoadModeOfPayment(bool IsGovernment)
    {
        // Builds a Value/Name table from the ModeOfPayment enum, using HumanReadableAttribute for
        // the display names.
        cmbModeOfPayment.DataSource = EnumConvertor.ToDataTable(typeof(ModeOfPayment), typeof(HumanReadableAttribute));
        cmbModeOfPayment.DataValueField = "Value";
        cmbModeOfPayment.DataTextField = "Name";
        cmbModeOfPayment.DataBind();

        // Removal order matters: index 2 is removed before index 0, so the indexes still match the
        // bound order. With bound items [A, B, C, D], a non-government deductor gives [A, B, D],
        // then [B, D], then [Select, B, D]. Removing index 0 first would drop D instead of C.
        if (!IsGovernment)
        {
            cmbModeOfPayment.Items.RemoveAt(2);

        }
        // The first enum entry is always dropped and replaced by the "Select" placeholder with
        // value -1, which ClearFields and EnableDisableControls treat as no choice.
        cmbModeOfPayment.Items.RemoveAt(0);
        cmbModeOfPayment.Items.Insert(0, new ListItem("Select", "-1"));

        //Search Panel
        ddlSrchModeofPayment.DataSource = EnumConvertor.ToDataTable(typeof(ModeOfPayment), typeof(HumanReadableAttribute));
        // The search panel list is trimmed in the same order as the entry list above, so both
        // lists offer the same modes.
        ddlSrchModeofPayment.DataValueField = "Value";
        ddlSrchModeofPayment.DataTextField = "Name";
        ddlSrchModeofPayment.DataBind();
        // Non-government deductors also lose the TV receipt number search field along with the
        // third mode.
        if (!IsGovernment)
        {
            ddlSrchModeofPayment.Items.RemoveAt(2);
            lblTVReceiptNo.Enabled = false;
            txtTVReceiptNo.Enabled = false;

        }
        ddlSrchModeofPayment.Items.RemoveAt(0);
        ddlSrchModeofPayment.Items.Insert(0, new ListItem("Select", "-1"));
    }
    /// <summary>
    /// Disable Controls
    /// </summary>
    private void DisableFields()
    {
        // Turns off every entry control on the challan form. ClearFields turns back on only the
        // nature of payment and, when its condition holds, the company radio buttons; the other
        // controls stay disabled.
        txtChallanSerialNo.Enabled = false;
        txtIncomeTax.Enabled = false;
        txtFee.Enabled = false;
        txtSurchargePaid.Enabled = false;
        txtEducationCess.Enabled = false;
        txtInterestPaid.Enabled = false;
        txtPenaltyPaid.Enabled = false;
        txtOtherAmount.Enabled = false;
        txtTotalAmount.Enabled = false;

        rdlCompanies.Enabled = false;
        rdlNonCompanies.Enabled = false;

        cmbNatureOfPayment.Enabled = false;
        ddlMinorHead.Enabled = false;
        cmbModeOfPayment.Enabled = false;

        txtBankChallanNo.Enabled = false;
        dateeditPaidDate.Enabled = false;
        txtChequeNumber.Enabled = false;
        dateeditChequeDate.Enabled = false;
        txtDrawnOn.Enabled = false;
        txtBankCode.Enabled = false;
        txtTVReceiptNo.Enabled = false;
    }
    /// <summary>
    /// Clear All Controls 
    /// </summary>
    private void ClearFields()
    {
        // The company and non-company choice is reopened, with non-company preselected, only when
        // hdnisSB is "True" and the form is not Form24; otherwise the radio buttons keep their
        // current state.
        if (hdnisSB.Value == "True" && hdnFormType.Value != "Form24")
        {
            rdlCompanies.Enabled = true;
            rdlNonCompanies.Enabled = true;
            rdlNonCompanies.Checked = true;
        }

        // Resets the hidden state for a new entry: total deducted becomes 0, bank and challan IDs
        // become -1, and the linked flag becomes False.
        hdnTotalDeducted.Value = "0";
        lblAvalAmount.Text = string.Empty;
        // The background colours set by EnableDisableControls are cleared for these three fields
        // only.
        txtBankChallanNo.BackColor = System.Drawing.Color.White;
        txtDrawnOn.BackColor = System.Drawing.Color.White;
        txtChequeNumber.BackColor = System.Drawing.Color.White;
        this.txtChallanSerialNo.Text = "";
        this.txtIncomeTax.Text = "";
        this.txtSurchargePaid.Text = "";
        this.txtEducationCess.Text = "";
        this.txtInterestPaid.Text = "";
        this.txtPenaltyPaid.Text = "";
        this.txtOtherAmount.Text = "";
        this.txtTotalAmount.Text = "";

        // Index 0 is the "Select" placeholder added in LoadTaxSection, so that method must have
        // bound the list first.
        this.cmbNatureOfPayment.SelectedIndex = 0;
        // A stored default mode is selected only when it is not -1 and is still in the list; the
        // government check may have removed it, and then the list falls back to "Select".
        if (hdnDefaultModeOfPayment.Value != "-1")
        {
            if (cmbModeOfPayment.Items.FindByValue(hdnDefaultModeOfPayment.Value) != null)
            {
                cmbModeOfPayment.SelectedValue = cmbModeOfPayment.Items.FindByValue(hdnDefaultModeOfPayment.Value).Value;
            }
            else
            {
                this.cmbModeOfPayment.SelectedIndex = 0;
            }
        }
        else
        {
            this.cmbModeOfPayment.SelectedIndex = 0;
        }

        this.cmbNatureOfPayment.Enabled = true;
        this.txtBankChallanNo.Text = "";
        this.dateeditPaidDate.Text = "";
        this.txtChequeNumber.Text = "";
        this.dateeditChequeDate.Text = "";
        this.txtDrawnOn.Text = "";
        this.txtBankCode.Text = "";
        this.hdnBankID.Value = "-1";
        this.txtTVReceiptNo.Text = "";

        this.hdnChallanID.Value = "-1";
        this.hdnIsChallanLinked.Value = "False";
        this.hdnSectionID.Value = "";
        this.txtFee.Text = "";
        // The minor head list goes back to its first item, and hidden bank code and transaction
        // status are cleared so no earlier challan's values remain.
        this.ddlMinorHead.SelectedIndex = 0;
        this.hdnBankCode.Value = "";
        this.hdnTransStatus.Value = "";
    }
    /// <summary>
    /// Enable disable controls according to the mode of payment
    /// </summary>
    private void EnableDisableControls()
    {
        // An empty list is skipped entirely, so nothing is relabelled or recoloured before
        // LoadModeOfPayment has run.
        if (cmbModeOfPayment.Items.Count > 0)
        {
            // The selected value is compared as a string. "1", "2" and "3" each set their own
            // captions and colours, and everything else, including the -1 placeholder, uses the
            // last branch. Only "3" renames the captions to Voucher and toggles the TV receipt
            // controls.
            if (cmbModeOfPayment.SelectedValue == "2")
            {
                this.lblChallan.Text = "Challan No.";
                this.lblChallanDate.Text = "Challan Date";
                txtBankChallanNo.ReadOnly = false;
                this.txtBankChallanNo.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.dateeditPaidDate.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtChequeNumber.BackColor = System.Drawing.Color.FromName("White");
                this.dateeditChequeDate.BackColor = System.Drawing.Color.FromName("White");
                this.txtDrawnOn.BackColor = System.Drawing.Color.FromName("White");
                this.txtBankCode.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                // Only this mode clears the TV receipt number text; the other branches leave any
                // typed value in place.
                this.txtTVReceiptNo.Text = "";
                this.txtTVReceiptNo.BackColor = System.Drawing.Color.FromName("White");
            }
            else if (cmbModeOfPayment.SelectedValue == "1")
            {
                this.lblChallan.Text = "Challan No.";
                this.lblChallanDate.Text = "Challan Date";
                this.txtBankChallanNo.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.dateeditPaidDate.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtChequeNumber.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.dateeditChequeDate.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtDrawnOn.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtBankCode.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtTVReceiptNo.BackColor = System.Drawing.Color.FromName("White");
            }
            else if (cmbModeOfPayment.SelectedValue == "3")
            {
                this.lblChallan.Text = "Voucher No";
                this.lblChallanDate.Text = "Voucher Date";
                this.txtBankChallanNo.BackColor = System.Drawing.Color.FromName("White");
                this.dateeditPaidDate.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtChequeNumber.BackColor = System.Drawing.Color.FromName("White");
                this.dateeditChequeDate.BackColor = System.Drawing.Color.FromName("White");
                this.txtDrawnOn.BackColor = System.Drawing.Color.FromName("White");
                this.txtBankCode.BackColor = System.Drawing.Color.FromName("White");

                // Under mode "3", financial year "2009" keeps the TV receipt controls disabled;
                // every other year enables them and shades the bank challan field as well.
                if (hdnFinYear.Value != "2009")
                {
                    txtBankChallanNo.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                    this.txtTVReceiptNo.Enabled = true;

                    this.txtTVReceiptNo.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                    lblTVReceiptNo.Enabled = true;
                }
                else
                {
                    this.txtTVReceiptNo.Enabled = false;

                    this.txtTVReceiptNo.BackColor = System.Drawing.Color.FromName("White");
                    lblTVReceiptNo.Enabled = false;
                }
            }
            else
            {
                // The fallback matches mode "2" except that it does not clear the TV receipt text.
                this.lblChallan.Text = "Challan No.";
                this.lblChallanDate.Text = "Challan Date";
                txtBankChallanNo.ReadOnly = false;
                this.txtBankChallanNo.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.dateeditPaidDate.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtChequeNumber.BackColor = System.Drawing.Color.FromName("White");
                this.dateeditChequeDate.BackColor = System.Drawing.Color.FromName("White");
                this.txtDrawnOn.BackColor = System.Drawing.Color.FromName("White");
                this.txtBankCode.BackColor = System.Drawing.Color.FromName("#E5E5E5");
                this.txtTVReceiptNo.BackColor = System.Drawing.Color.FromName("White");
            }
        }
    }

    /// <summary>
    /// GetDeductedItem
    /// </summary>
    /// <returns>Deductions</returns>
    private List<Deduction> GetCheckedDeductions()
    {
        // Returns null, not an empty list, when the session holds no selection or an empty one;
        // callers must check for null.
        List<Deduction> deduction = null;
        if (Session["SelectedItems"] != null)
        {
            // The cast expects the session entry to be a List<PartPayment>; any other type throws
            // InvalidCastException here.
            List<PartPayment> items = (List<PartPayment>)Session["SelectedItems"];
            if (items.Count > 0)
            {
                deduction = new List<Deduction>();
                foreach (var item in items)
                {
                    // Only the deduction ID, part-payment ID and quarter are copied; the stored
                    // quarter number is cast straight to the Quarter enum.
                    deduction.Add(new Deduction() { DeductionID = item.DeductionID, PartPaymentID = item.PartPaymentID, Quarter = (Quarter)item.Quarter });
                }
            }
        }
        return deduction;
    }
    /// <summary>
    ///  Check IsEReturnGenerated for enable disable savebutton
    /// </summary>
    private void IsEreturnFiled()
    {
        // Once the e-return exists, non-super-admins lose New, Save, From Deduction and Link
        // Deduction. Super admins keep the buttons' current state, but both groups see the
        // view-only note and the hidden flag "Y".
        if (new CommonFacade().IsEReturnGenerated(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter))
        {
            if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
            {
                btnNew.Enabled = false;
                btnSave.Enabled = false;
                btnFromDeduction.Enabled = false;
                btnLinkDeduction.Enabled = false;
            }
            hdnIsEReturnGenerated.Value = "Y";
            lblNote.Visible = true;
            lblNote.Text = "Note:Regular/Correction return filed.Data can only be viewed";
        }
        else
        {
            // New is always enabled when no e-return exists. The other three buttons follow access
            // checks keyed by a form-specific code, and a formType outside the four listed values
            // leaves them unchanged.
            btnNew.Enabled = true;
            if (formType == "Form24")
            {
                btnSave.Enabled = CheckAccessForControl("F24QCha", "Save");
                btnFromDeduction.Enabled = CheckAccessForControl("F24QCha", "FromDed");
                btnLinkDeduction.Enabled = CheckAccessForControl("F24QCha", "LinkDed");
            }
            else if (formType == "Form26")
            {
                btnSave.Enabled = CheckAccessForControl("F26QCha", "Save");
                btnFromDeduction.Enabled = CheckAccessForControl("F26QCha", "FromDed");
                btnLinkDeduction.Enabled = CheckAccessForControl("F26QCha", "LinkDed");
            }
            else if (formType == "Form27")
            {
                btnSave.Enabled = CheckAccessForControl("F27QCha", "Save");
                btnFromDeduction.Enabled = CheckAccessForControl("F27QCha", "FromDed");
                btnLinkDeduction.Enabled = CheckAccessForControl("F27QCha", "LinkDed");
            }
            else if (formType == "Form27E")
            {
                btnSave.Enabled = CheckAccessForControl("F27EQCha", "Save");
                btnFromDeduction.Enabled = CheckAccessForControl("F27EQCha", "FromDed");
                btnLinkDeduction.Enabled = CheckAccessForControl("F27EQCha", "LinkDed");
            }
            hdnIsEReturnGenerated.Value = "N";
            lblNote.Visible = false;
            lblNote.Text = "";
        }
    }
    /// <summary>
    /// Reads the license features for the session's financial year and returns the access flag for
    /// the matching quarterly form; any other form type returns false.
    /// </summary>
    private bool CheckLicenseForForm(FormType formType)
    {
        switch (formType)
        {
            case FormType.Form24:
                return ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form24Q];
            case FormType.Form26:
                return ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form26Q];
            case FormType.Form27:
                return ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form27Q];
            case FormType.Form27E:
                return ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form27EQ];
            default:
                return false;
        }
    }
    #endregion


}
