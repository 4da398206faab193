/*
 * Backs the deduction-linking part of the challan page: a popup lists unlinked deductions with
 * search and paging, the selected items are totalled, and the total is then either saved as links
 * to an existing challan or copied into a new challan's amount fields. Session["SelectedItems"]
 * holds the chosen PartPayment list across postbacks, and hidden fields hold the popup page index,
 * page size, last page index and mode flags. Every popup paging handler follows the same order:
 * UpdateSession, set the page index, rebind the repeater, then UpdateSelectUnselect.
 * btnDeductionAmount_Click computes the totals and btnDeductionLink_Click acts on them. License
 * and quarter or month lock checks also feed the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework;
using Jalsano.WebLicense;

public partial class ChallanDetails : BasePage
{

    /// <summary>
    ///method to check who can access the license
    /// </summary>
    /// <returns></returns>
    private bool CheckDatabaseLicence()
    {
        // Starts as true, so the form stays allowed unless the Challan access control for the
        // session's financial year is on and the user's licence lookup then fails.
        bool isValidForm = true;
        if (Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.Challan])
        {
            _userLicences = new UserRoles();
            _userLicences = new UserRolesFacade().GetLicences(SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID);
            // Only FORM24, FORM26 and FORM27 are checked; any other form type keeps isValidForm
            // true. For example, Form26 becomes "FORM26", so the user needs an assigned feature
            // named "FORM26Q".
            switch (_formType.ToString().ToUpper())
            {
                case "FORM24":
                    isValidForm = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                    break;
                case "FORM26":
                    isValidForm = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                    break;
                case "FORM27":
                    isValidForm = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                    break;
            }
        }
        return isValidForm;
    }

    /// <summary>
    /// Method to check if the current quarter is locked or not
    /// </summary>
    private void IsQuarterLocked()
    {
        // If no default settings come back, hdnIsQuarterLocked is left with whatever value it
        // already held.
        DefaultSettings defaultSetting = new DefaultSettingsFacade().GetDefaultSettings();
        if (defaultSetting != null)
        {
            // Writes "1" when the lock flag for the page's current quarter is set and "0"
            // otherwise, so client script can read the lock state of that one quarter.
            switch (_quarter)
            {

                case Quarter.Q1: if (defaultSetting.LockQ1)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;

                case Quarter.Q2: if (defaultSetting.LockQ2)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                case Quarter.Q3: if (defaultSetting.LockQ3)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                case Quarter.Q4: if (defaultSetting.LockQ4)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
            }

        }

    }
    /// <summary>
    /// Method to check if the pay month is locked or not
    /// </summary>
    /// <returns></returns>
    public string IsMonthLocked()
    {
        // Returns a comma-terminated list of locked month abbreviations in calendar order,
        // whatever order LockedMonths uses. For example, if Mar and Jan are locked, the result is
        // "Jan,Mar,". It returns an empty string when no month matches or no settings exist.
        DefaultSettings defaultSetting = new DefaultSettingsFacade().GetDefaultSettings();
        string lockedMonth = string.Empty;
        if (defaultSetting != null)
        {
            if (defaultSetting.LockedMonths.Contains("Jan"))

                lockedMonth += "Jan,";

            if (defaultSetting.LockedMonths.Contains("Feb"))

                lockedMonth += "Feb,";

            if (defaultSetting.LockedMonths.Contains("Mar"))

                lockedMonth += "Mar,";

            if (defaultSetting.LockedMonths.Contains("Apr"))

                lockedMonth += "Apr,";

            if (defaultSetting.LockedMonths.Contains("May"))

                lockedMonth += "May,";

            if (defaultSetting.LockedMonths.Contains("Jun"))

                lockedMonth += "Jun,";

            if (defaultSetting.LockedMonths.Contains("Jul"))

                lockedMonth += "Jul,";

            if (defaultSetting.LockedMonths.Contains("Aug"))

                lockedMonth += "Aug,";

            if (defaultSetting.LockedMonths.Contains("Sep"))

                lockedMonth += "Sep,";

            if (defaultSetting.LockedMonths.Contains("Oct"))

                lockedMonth += "Oct,";

            if (defaultSetting.LockedMonths.Contains("Nov"))

                lockedMonth += "Nov,";

            if (defaultSetting.LockedMonths.Contains("Dec"))

                lockedMonth += "Dec,";



        }
        return lockedMonth;
    }

    protected void btnDeductionAmount_Click(object sender, EventArgs e)
    {
        // Cleared first so the companies/non-companies code from an earlier calculation does not
        // carry into this one; it is set again only on the Create path below.
        hdnChallanCode.Value = string.Empty;
        // hdnIsChecked must hold "True" or "False" for Convert.ToBoolean. While it is false,
        // UpdateSession runs once and the flag is set, so later clicks skip that step.
        if (!Convert.ToBoolean(hdnIsChecked.Value))
        {
            UpdateSession();
            hdnIsChecked.Value = "True";
        }
        // Expects the session to hold the current selection as a List<PartPayment>; an empty list
        // takes the reset branch at the end.
        List<PartPayment> partPayment = (List<PartPayment>)Session["SelectedItems"];
       
        if (partPayment.Count > 0)
        {

            // The facade totals the selected part payments for this branch and form type; the last
            // argument tells it whether the SB mode is on. It also reports whether the items share
            // one section and one deductee code, with "-1" meaning they are mixed.
            DeductionAmount fromLinkedChallan = new DeductionFacade().GetSelectedDeductionAmount(partPayment, SessionHelper.Current.SelectedBranchID, (int)_formType, hdnisSB.Value == "True");
            // Mixed sections clear the totals, show an alert and return before hdnIsCalculate is
            // set.
            if (fromLinkedChallan.IsSectionSame != "-1")
            {
                this.txtFromDedIncomeTax.Text = Convert.ToDecimal(fromLinkedChallan.IncomeTax).ToString();
                this.txtFromDedSurcharge.Text = Convert.ToDecimal(fromLinkedChallan.Surcharge).ToString();
                this.txtFromDedCess.Text = Convert.ToDecimal(fromLinkedChallan.EducationCess).ToString();
                // The total is the sum of the three components as re-parsed from the text boxes
                // just filled.
                this.txtFromDedTaxDeduction.Text = (Convert.ToDecimal(this.txtFromDedIncomeTax.Text) + Convert.ToDecimal(this.txtFromDedSurcharge.Text) + Convert.ToDecimal(this.txtFromDedCess.Text)).ToString();
              
                this.hdnIsSectionSame.Value = fromLinkedChallan.IsSectionSame;
            }
            else
            {
                this.txtFromDedIncomeTax.Text = "";
                this.txtFromDedSurcharge.Text = "";
                this.txtFromDedCess.Text = "";
                this.txtFromDedTaxDeduction.Text = "";
                ShowAlertMessage("Select Same Sections to link deductions");
                return;
            }
            if (hdnisSB.Value == "True")
            {
                // In SB mode, Create needs every selected deduction to share one deductee code;
                // mixed companies and non-companies clear the totals and raise an alert.
                if (this.btnDeductionLink.Text == "Create")
                {
                    if (fromLinkedChallan.IsDeducteeCodeSame != "-1")
                    {
                        // The shared code is kept in hdnChallanCode so btnDeductionLink_Click can
                        // tick the matching companies ("1") or non-companies ("2") radio button.
                        hdnChallanCode.Value = fromLinkedChallan.IsDeducteeCodeSame.ToString();
                        // On Create each component is rounded up to a whole amount before summing.
                        // For example, 100.20, 10.50 and 3.01 become 101, 11 and 4, for a total of
                        // 116.
                        this.txtFromDedIncomeTax.Text = Convert.ToInt64(Math.Ceiling(fromLinkedChallan.IncomeTax)).ToString();
                        this.txtFromDedSurcharge.Text = Convert.ToInt64(Math.Ceiling(fromLinkedChallan.Surcharge)).ToString();
                        this.txtFromDedCess.Text = Convert.ToInt64(Math.Ceiling(fromLinkedChallan.EducationCess)).ToString();
                        this.txtFromDedTaxDeduction.Text = (Convert.ToInt64(this.txtFromDedIncomeTax.Text) + Convert.ToInt64(this.txtFromDedSurcharge.Text) + Convert.ToInt64(this.txtFromDedCess.Text)).ToString();
                        this.hdnISDeducteeCodeSame.Value = fromLinkedChallan.IsDeducteeCodeSame;
                    }
                    else
                    {
                        this.txtFromDedIncomeTax.Text = "";
                        this.txtFromDedSurcharge.Text = "";
                        this.txtFromDedCess.Text = "";
                        this.txtFromDedTaxDeduction.Text = "";
                        ShowAlertMessage("Deduction(s) of both Companies & Non-Companies are selected.\\n\\n Select either Companies  or Non-Companies deduction(s) to proceed to further.");
                        return;
                    }
                }
                else
                {
                    if (this.btnDeductionLink.Text == "Link")
                    {
                        // Form27 skips the deductee-code match on Link, so its totals stay as the
                        // unrounded figures set above.
                        if(_formType!=FormType.Form27)
                        { 
                        // The selection's deductee code must also equal the challan's type in
                        // hdnLinkChallanType. Otherwise the list is put back in the session and
                        // the client-side ConfirmLinkDed() is started to ask the user.
                        if (fromLinkedChallan.IsDeducteeCodeSame != "-1" && fromLinkedChallan.IsDeducteeCodeSame == hdnLinkChallanType.Value)
                        {
                            this.txtFromDedIncomeTax.Text = Convert.ToDecimal(fromLinkedChallan.IncomeTax).ToString();
                            this.txtFromDedSurcharge.Text = Convert.ToDecimal(fromLinkedChallan.Surcharge).ToString();
                            this.txtFromDedCess.Text = Convert.ToDecimal(fromLinkedChallan.EducationCess).ToString();
                            this.txtFromDedTaxDeduction.Text = (Convert.ToDecimal(this.txtFromDedIncomeTax.Text) + Convert.ToDecimal(this.txtFromDedSurcharge.Text) + Convert.ToDecimal(this.txtFromDedCess.Text)).ToString();
                            this.hdnISDeducteeCodeSame.Value = fromLinkedChallan.IsDeducteeCodeSame;
                        }
                        else
                        {
                            Session["SelectedItems"] = partPayment;
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "", "ConfirmLinkDed();", true);
                        } 
                        }
                }
            }
        }
        }
         else
        {
            // An empty selection blanks the totals and resets both match flags to "0".
            this.txtFromDedIncomeTax.Text = "";
            this.txtFromDedSurcharge.Text = "";
            this.txtFromDedCess.Text = "";
            this.txtFromDedTaxDeduction.Text = "";
            this.hdnIsSectionSame.Value = "0";
            this.hdnISDeducteeCodeSame.Value = "0";
        }

       // Reached only on paths that did not return early for a mismatch.
       hdnIsCalculate.Value="True";          
    }

    private void DedChalLinkConfirm(List<PartPayment> partPmtList)
    {
        // Unlike the amount button, this always passes false for the SB flag and skips the section
        // check. It fills unrounded totals and marks the deductee code as not matched ("0").
        DeductionAmount fromLinkedChallan = new DeductionFacade().GetSelectedDeductionAmount(partPmtList, SessionHelper.Current.SelectedBranchID, (int)_formType,false);        
        this.txtFromDedIncomeTax.Text = Convert.ToDecimal(fromLinkedChallan.IncomeTax).ToString();
        this.txtFromDedSurcharge.Text = Convert.ToDecimal(fromLinkedChallan.Surcharge).ToString();
        this.txtFromDedCess.Text = Convert.ToDecimal(fromLinkedChallan.EducationCess).ToString();
        this.txtFromDedTaxDeduction.Text = (Convert.ToDecimal(this.txtFromDedIncomeTax.Text) + Convert.ToDecimal(this.txtFromDedSurcharge.Text) + Convert.ToDecimal(this.txtFromDedCess.Text)).ToString();
        this.hdnISDeducteeCodeSame.Value = "0";
    }



    protected void rptrUnlinkedDeduction_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // The header captions switch to collection wording for Form27E and to deduction wording
        // for every other form type.
        if (e.Item.ItemType == ListItemType.Header)
        {
            Label lblTaxDed = (Label)e.Item.FindControl("lblTaxDeducted");
            Label lblTaxDedDate = (Label)e.Item.FindControl("lblTaxDeductedDate");
            if (_formType == FormType.Form27E)
            {
                lblTaxDed.Text = "Tax Collection";
                lblTaxDedDate.Text = "Collected Date";
            }
            else
            {
                lblTaxDed.Text = "Tax Deduction";
                lblTaxDedDate.Text = "Deduction Date";
            }
        }
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            CheckBox chk = (CheckBox)e.Item.FindControl("chkSelect");
            // Each row checkbox calls the client-side UpdateCheckBoxStatus when clicked.
            chk.Attributes.Add("onclick", "javascript:UpdateCheckBoxStatus()");
        }
    }

  

    protected void btnDeductionLink_Click(object sender, EventArgs e)
    {
        // The nature-of-payment combo is enabled again whichever mode the button is in.
        hdnClearSession.Value = "1";
        this.cmbNatureOfPayment.Enabled = true;
        // The button text selects the mode: "Link" attaches the checked deductions to the saved
        // challan in hdnChallanID, and "Create" copies the computed totals into the challan being
        // created.
        if (this.btnDeductionLink.Text == "Link")
        {
            // Load the selected list of deductions into the linked deduction list from grid
            int challanID = Convert.ToInt32(hdnChallanID.Value);
            // Linking needs a positive challan ID; otherwise no save is attempted, though the
            // popup is still cleared below.
            if (challanID > 0)
            {
                if (LinkChallanDeduction(challanID))
                {
                    // After a successful link, the challan list is reloaded at the current page
                    // and size. The search filters are applied only while hdnIsSearchActive is
                    // "1"; otherwise neutral values are passed (-1 for lists, 0.0 for amounts,
                    // DefaultDate for dates).
                    LoadChallanPaged(
                        Common.ConvertToInt(this.selectedPageIndex.Value),
                        Common.ConvertToInt(this.selectedPageSize.Value),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(this.ddlSrchNatureofPayment.SelectedValue) : -1),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(this.ddlSrchModeofPayment.SelectedValue) : -1),
                         (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchITAmtFrm.Text) : 0.0),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchITAmtTo.Text) : 0.0),
                         (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchSurchargeFrm.Text) : 0.0),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchSurchargeTo.Text) : 0.0),
                         (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchEduCessFrm.Text) : 0.0),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(this.txtSrchEduCessTo.Text) : 0.0),
                         (hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(this.txtSrchChallandateFrm.Text) : Common.DefaultDate),
                        (hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(this.txtSrchChallandateTo.Text) : Common.DefaultDate));
                    LoadChallanDetail(challanID);
                }
            }
            // This runs whether or not linking succeeded: the popup filters and repeater are reset
            // and the stored selection is dropped.
            ClearPopUpFields();
            rptrUnlinkedDeduction.DataSource = null;
            rptrUnlinkedDeduction.DataBind();
            if (Session["SelectedItems"] != null)
            {
                Session["SelectedItems"] = null;
            }
        }
        else if (this.btnDeductionLink.Text == "Create")
        {
            // A "0" total is shown as an empty field rather than as zero.
            this.txtIncomeTax.Text = (txtFromDedIncomeTax.Text != "0") ? txtFromDedIncomeTax.Text : "";
            this.txtSurchargePaid.Text = (txtFromDedSurcharge.Text != "0") ? txtFromDedSurcharge.Text : "";
            this.txtEducationCess.Text = (txtFromDedCess.Text != "0") ? txtFromDedCess.Text : "";
            this.txtTotalAmount.Text = (txtFromDedTaxDeduction.Text != "0") ? txtFromDedTaxDeduction.Text : "";
            hdnTotalDeducted.Value = this.txtTotalAmount.Text;
            hdnSectionID.Value = this.cmbNatureOfPayment.SelectedValue;
            // In SB mode the companies/non-companies choice is fixed by hdnChallanCode, which the
            // Create path of btnDeductionAmount_Click set, and the radio buttons are locked.
            if (hdnisSB.Value == "True")
            {
                this.rdlCompanies.Enabled = false;
                this.rdlNonCompanies.Enabled = false;
                this.rdlNonCompanies.Checked = hdnChallanCode.Value=="2";
                this.rdlCompanies.Checked = hdnChallanCode.Value=="1";
            }
        }
        // View 0 is the challan form, so both modes return from the deduction popup to it.
        mvChallan.ActiveViewIndex = 0;
        this.EnableDisableControls();
    }

    protected void btnDeductionClose_Click(object sender, EventArgs e)
    {
       
        if (Session["SelectedItems"] != null)
        {
            Session["SelectedItems"] = null;
        }
        ClearPopUpFields();
        mvChallan.ActiveViewIndex = 0;
        // hdnSearch copies the search-active flag so the search panel state matches what it was
        // before the popup opened.
        if (hdnIsSearchActive.Value == "1")
        {
            hdnSearch.Value = "1"; //to reopen the Search Panel if it was active earlier
        }
        else
        {
            hdnSearch.Value = "0";
        }
        this.EnableDisableControls();
    }

    protected void btnPopUpSearch_Click(object sender, EventArgs e)
    {
        // A new search always restarts the popup at page 1 with 10 rows per page.
        this.selectedPopupPageIndex.Value = "1";
        this.selectedPopupPageSize.Value = "10";
       
        // With "select all" ticked, every unlinked deduction that matches the filters is loaded
        // into the session as already selected. Otherwise the selection starts empty. rbtnHigh
        // passes 0 for the sort choice and its opposite passes 1.
        if (chkDefaultSelect.Checked)
        {
            Session["SelectedItems"] = new DeductionFacade().GetAllUnlinkedDeductionsonSearch(SessionHelper.Current.SelectedBranchID, (int)_formType, (cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, (txtUnLinkDeductionName.Text != "") ? txtUnLinkDeductionName.Text : "", (cmbUnLinkDeductionQuarter.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionQuarter.SelectedItem.Value) : -1, (dateeditUnLinkDeductionFrom.Text != "") ? Common.ConvertToDateTime(dateeditUnLinkDeductionFrom.Text) : Common.ConvertToDateTime(""), (dateeditUnLinkDeductionTo.Text != "") ? Common.ConvertToDateTime(dateeditUnLinkDeductionTo.Text) : Common.ConvertToDateTime(""), (cmbUnLinkDeductionCode.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionCode.SelectedItem.Value) : -1, (txtSrchTaxDeductedFrom.Text != "") ? Common.ConvertToDouble(txtSrchTaxDeductedFrom.Text) : Common.ConvertToDouble(""), (txtSrchTaxDeductedTo.Text != "") ? Common.ConvertToDouble(txtSrchTaxDeductedTo.Text) : Common.ConvertToDouble(""),(this.rbtnHigh.Checked) ? 0 : 1);
        }
        else
        {
            Session["SelectedItems"] = new List<PartPayment>();
        }
        // Reads the section's SelectedValue directly, whereas the paging handlers use -1 when
        // nothing is selected.
        LoadUnLinkDeductionsOnSectionID(Convert.ToInt32(cmbUnLinkDeductionSection.SelectedValue));
        UpdateSelectUnselect();
        // The totals are blanked because they described the previous selection.
        this.txtFromDedIncomeTax.Text = "";
        this.txtFromDedSurcharge.Text = "";
        this.txtFromDedCess.Text = "";
        this.txtFromDedTaxDeduction.Text = "";
    }

    private void LoadUnLinkDeductionsOnSectionID(int sectionID, int currentPageIndex = 1)
    {
        int recordCount;
        // The page size must be positive, since it is used as a divisor below.
        int pageSize = Convert.ToInt32(this.selectedPopupPageSize.Value);
        // The page fetched is taken from selectedPopupPageIndex, not from currentPageIndex, so
        // callers set that hidden field before calling. currentPageIndex only feeds the status
        // display.
        List<BaseDeduction> deductionList = new DeductionFacade().GetUnlinkedDeductions(SessionHelper.Current.SelectedBranchID, (int)_formType
            , sectionID,
            (txtUnLinkDeductionName.Text != "") ? txtUnLinkDeductionName.Text : "",
            (cmbUnLinkDeductionQuarter.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionQuarter.SelectedItem.Value) : -1,
            (dateeditUnLinkDeductionFrom.Text != "") ? Common.ConvertToDateTime(dateeditUnLinkDeductionFrom.Text) : Common.ConvertToDateTime(""),
            (dateeditUnLinkDeductionTo.Text != "") ? Common.ConvertToDateTime(dateeditUnLinkDeductionTo.Text) : Common.ConvertToDateTime(""),
            (cmbUnLinkDeductionCode.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionCode.SelectedItem.Value) : -1,
            Convert.ToInt32(this.selectedPopupPageIndex.Value), Convert.ToInt32(this.selectedPopupPageSize.Value), isSuperAdmin, IsAuditTrial, (txtSrchTaxDeductedFrom.Text != "") ? Common.ConvertToDouble(txtSrchTaxDeductedFrom.Text) : Common.ConvertToDouble(""),
            (txtSrchTaxDeductedTo.Text != "") ? Common.ConvertToDouble(txtSrchTaxDeductedTo.Text) : Common.ConvertToDouble(""), (this.rbtnHigh.Checked) ? 0 : 1);
        
        // Each returned row carries the total match count across all pages, so the first row
        // supplies it.
        if (deductionList.Count > 0)
        {
            recordCount = deductionList[0].RecordCount;
        }
        else
        {
            recordCount = 0;
        }
        UpdatePopUpStatus(currentPageIndex, recordCount, pageSize);
        // This is the ceiling of recordCount / pageSize. For example, 23 rows at 10 per page give
        // (23 - 3) / 10 + 1 = 3, 20 rows give 2, and 0 rows give 0. The Last and Go To handlers
        // rely on this value.
        hdnlastPageIndexPopUp.Value = (((recordCount - (recordCount % pageSize)) / pageSize) + ((recordCount % pageSize) > 0 ? 1 : 0)).ToString();

        // The projection turns DefaultDate into an empty string and any other date into dd/MM/yyyy
        // text.
        rptrUnlinkedDeduction.DataSource = from deduction in deductionList
                                           select new {deduction.DeductionID, deduction.PartPaymentID,deduction.DeductionSerialNo,deduction.DeducteeName,
                                                deduction.Quarter,deduction.SectionName,deduction.IncomeTax,deduction.Surcharge,
                                                deduction.EducationCess, deduction.TaxDeducted, DeductedDate = (deduction.DeductedDate == Common.DefaultDate) ? string.Empty : deduction.DeductedDate.ToString("dd/MM/yyyy"), deduction.SectionID };
        rptrUnlinkedDeduction.DataBind();

        // With fewer than five rows the panel is shrunk to 250; the height is never set back here
        // for larger lists.
        if (deductionList.Count() < 5)
        {
            pnFromLink.Height = 250;
        }
    }
    private void ClearPopUpFields()
    {
        txtUnLinkDeductionName.Text = "";
        // The quarter filter resets to the page's current quarter instead of being cleared.
        cmbUnLinkDeductionQuarter.SelectedValue = ((int)this._quarter).ToString();
        cmbUnLinkDeductionSection.SelectedIndex = -1;
        cmbUnLinkDeductionCode.SelectedIndex = -1;
        dateeditUnLinkDeductionFrom.Text = "";
        dateeditUnLinkDeductionTo.Text = "";
        txtLinkDedIncomeTax.Text = "";
        txtLinkDedSurcharge.Text = "";
        txtLinkDedCess.Text = "";
        txtLinkDedTaxDeduction.Text = "";
        txtFromDedIncomeTax.Text = "";
        txtFromDedSurcharge.Text = "";
        txtFromDedCess.Text = "";
        txtFromDedTaxDeduction.Text = "";
        chkDefaultSelect.Checked = false;
        txtSrchTaxDeductedFrom.Text = "";
        txtSrchTaxDeductedTo.Text = "";
    }
    /// <summary>
    /// loads the challan amount value in case of mismatch of challan amount with the deduction amount in order to select a certain amount of deduction list inorder to link from 
    /// left part(unlinked deduction) of the screen
    /// </summary>
    private void LoadChallanAmount()
    {
        DeductionAmount linkedChallan = new DeductionFacade().GetLinkedDeductionsAmount(Convert.ToInt32(this.hdnChallanID.Value));
        // Each field shows the challan amount minus what is already linked to it, rounded to 2
        // decimals. For example, income tax 1000 with 750.5 linked shows 249.50.
        txtLinkDedIncomeTax.Text = (Math.Round(Common.ConvertToDouble(this.txtIncomeTax.Text) - linkedChallan.IncomeTax, 2)).ToString("0.00");
        txtLinkDedSurcharge.Text = (Math.Round(Common.ConvertToDouble(this.txtSurchargePaid.Text) - linkedChallan.Surcharge, 2)).ToString("0.00");
        txtLinkDedCess.Text = (Math.Round(Common.ConvertToDouble(this.txtEducationCess.Text) - linkedChallan.EducationCess, 2)).ToString("0.00");
        // The total is summed from the three rounded texts just written, not from the raw
        // differences.
        txtLinkDedTaxDeduction.Text = (Math.Round(Common.ConvertToDouble(this.txtLinkDedIncomeTax.Text) + Common.ConvertToDouble(this.txtLinkDedSurcharge.Text) + Common.ConvertToDouble(this.txtLinkDedCess.Text), 2)).ToString("0.00");
    }
    private bool LinkChallanDeduction(int challanID)
    {

        bool isLinkedSuccessful = false;
        // Only the alert wording depends on this: Form27E speaks of collections, every other form
        // of deductions.
        string strChallanType = hdnFormType.Value == "Form27E"? "Collection(s)":"Deduction(s)";
        Challan challan = new Challan();
        challan.ChallanID = challanID;
        challan.FormType = _formType;
        List<Deduction> lstDeduction = GetCheckedDeductions();
        // A null list returns false with no alert. An empty list returns false and asks the user
        // to select at least one item.
        if(lstDeduction==null)
        {
            return false;
        }
        if (lstDeduction.Count > 0)
        {
            ChallanDeductionLink challanDeductionLink = new ChallanDeductionLink();
            challanDeductionLink.BranchID = SessionHelper.Current.SelectedBranchID;
            challanDeductionLink.Challan = challan;
            List<DeductionLink> links = new List<DeductionLink>();

            // set values to the deduction link(associative classes)
            foreach (Deduction ded in lstDeduction)
            {
                // Every checked deduction becomes a link with ID -1 under the same challan and
                // branch, and the whole set is saved in one SaveChallan call.
                links.Add(new DeductionLink() { DeductionLinkID = -1, Deduction = ded });
            }
            challanDeductionLink.DeductionLinks = links;

            //update the linked deductions to the database
            if (new ChallanFacade().SaveChallan(challanDeductionLink))
            {
                isLinkedSuccessful = true;
            }
            else
            {
                isLinkedSuccessful = false;
                ShowAlertMessage("Linking failed try once again");
            }
        }
        else
        {
            isLinkedSuccessful = false;
            ShowAlertMessage("Select atleast one " + strChallanType + " to link");

        }
        return isLinkedSuccessful;
    }

    protected void btnPopUpFirst_Click(object sender, EventArgs e)
    {
        // UpdateSession runs before the page index changes and the repeater is rebound, so it
        // still sees the rows being left. UpdateSelectUnselect runs after the rebind, so it
        // applies to the new rows. The other paging handlers use the same order.
        UpdateSession();
        this.selectedPopupPageIndex.Value = "1";
        LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1);
        UpdateSelectUnselect();
    }
    protected void btnPopUpPrevious_Click(object sender, EventArgs e)
    {
        UpdateSession();
        int tempSelectedPageIndex = Convert.ToInt32(this.selectedPopupPageIndex.Value) - 1;
        // On page 1 the computed index is 0, so nothing is reloaded.
        if (tempSelectedPageIndex > 0)
        {
            this.selectedPopupPageIndex.Value = tempSelectedPageIndex.ToString();
            LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, tempSelectedPageIndex);
            UpdateSelectUnselect();
        }
    }
    protected void btnPopUpNext_Click(object sender, EventArgs e)
    {
        UpdateSession();
        int tempSelectedPageIndex = Convert.ToInt32(this.selectedPopupPageIndex.Value) + 1;
        this.selectedPopupPageIndex.Value = tempSelectedPageIndex.ToString();
        LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, tempSelectedPageIndex);
        UpdateSelectUnselect();
    }
    protected void btnPopUpLast_Click(object sender, EventArgs e)
    {
        UpdateSession();
        // Uses the last page index stored at the last load; with no matching rows that index is 0.
        this.selectedPopupPageIndex.Value = hdnlastPageIndexPopUp.Value;
        int tempSelectedPageIndex = Convert.ToInt32(this.selectedPopupPageIndex.Value);
        LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, tempSelectedPageIndex);
        UpdateSelectUnselect();
    }
    protected void cmbPopUpGoTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateSession();
        int gotoPopupPageIndex;

        // A non-numeric go-to page leaves both the page size and the page unchanged.
        if (int.TryParse(this.txtPopUpGoToPage.Text, out gotoPopupPageIndex))
        {
            this.selectedPopupPageSize.Value = cmbPopUpGoTo.Text;
            int pageSize = Convert.ToInt32(this.selectedPopupPageSize.Value);
            // The record count is fetched again because the last page index stored earlier was
            // computed for the old page size.
            int recordCount = GetUnlinkedDeductionCount((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1);
            // For example, 23 records at a new size of 25 give a last page of 1, so a go-to page
            // of 3 is clamped to 1.
            int lastPageIndex = ((recordCount - (recordCount % pageSize)) / pageSize) + ((recordCount % pageSize) > 0 ? 1 : 0);

            int tempSelectedPageIndex;
            // The last page index is worked out again for the new page size.
            if (gotoPopupPageIndex > lastPageIndex)//if go to page index greater than last page index hence reindex to last page
                tempSelectedPageIndex = gotoPopupPageIndex = lastPageIndex;
            else
                tempSelectedPageIndex = gotoPopupPageIndex;

            this.selectedPopupPageIndex.Value = tempSelectedPageIndex.ToString();
            LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, tempSelectedPageIndex);
            // The text box is rewritten so it shows the clamped page.
            this.txtPopUpGoToPage.Text = tempSelectedPageIndex.ToString();
            UpdateSelectUnselect();
        }

    }

    protected void txtPopUpGoToPage_TextChanged(object sender, EventArgs e)
    {
        UpdateSession();
        int gotoPopupPageIndex;
        if (int.TryParse(this.txtPopUpGoToPage.Text, out gotoPopupPageIndex))
        {
            // A page below 1, or a non-numeric entry (see the else branch), restores the box to
            // the current page without reloading.
            if (gotoPopupPageIndex < 1)
            {
                this.txtPopUpGoToPage.Text = this.selectedPopupPageIndex.Value;

            }
            else
            {
                // The page size has not changed here, so the last page index stored by
                // LoadUnLinkDeductionsOnSectionID is still valid and no recount is needed.
                int lastPageIndex = Convert.ToInt32(hdnlastPageIndexPopUp.Value);

                int tempSelectedPageIndex;
                if (gotoPopupPageIndex > lastPageIndex)//if go to page index greater than last page index hence reindex to last page
                {
                    gotoPopupPageIndex = lastPageIndex;
                    tempSelectedPageIndex = lastPageIndex;
                }
                else
                    tempSelectedPageIndex = gotoPopupPageIndex;

                this.selectedPopupPageIndex.Value = tempSelectedPageIndex.ToString();
                LoadUnLinkDeductionsOnSectionID((cmbUnLinkDeductionSection.SelectedIndex > -1) ? Convert.ToInt32(cmbUnLinkDeductionSection.SelectedItem.Value) : -1, tempSelectedPageIndex);
                UpdateSelectUnselect();
            }
        }
        else
        {
            this.txtPopUpGoToPage.Text = this.selectedPopupPageIndex.Value;
        }
    }
}
