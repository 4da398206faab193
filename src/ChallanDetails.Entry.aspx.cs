/*
 * Handles the challan entry screen for the session's selected branch, form type and quarter: it
 * adds, edits, links and pages through challans through ChallanFacade. State moves between
 * postbacks in hidden fields and in Session: hdnChallanID is "-1" for a new challan and a record
 * ID otherwise; hdnIsSearchActive decides whether the search boxes filter the list;
 * selectedPageIndex and selectedPageSize hold the grid position; Session["SelectedItems"] holds
 * the deduction selection. btnNew_Click, or an edit, sets the challan ID. btnFromDeduction_Click
 * or btnLinkDeduction_Click opens the deduction view and sets the button text that btnSave_Click
 * reads. btnSave_Click checks locks and permissions, saves a Challan with or without deduction
 * links, and then reloads the current page of the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Jalsano;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using AjaxControlToolkit;

public partial class ChallanDetails : BasePage
{
    /// <summary>
    /// Resets the grid to page 1 with 10 rows, counts the matching challans, then loads that first
    /// page. When the search flag is off, the count and the page load get -1 for the two
    /// drop-downs, 0.0 for each amount bound and Common.DefaultDate for both date bounds, in place
    /// of the search box values.
    /// </summary>
    private void LoadAllChallanDetails()
    {
        // These two hidden fields are read back a few lines below as the page index and size, so
        // they must be set before LoadChallanPaged is called.
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";

        // The count call checks the search flag against "0" and the page load below checks it
        // against "1". With either value both calls use the same filters. The checker flag goes to
        // the count only.
        int count = new ChallanFacade().GetChallansCount(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter,
                         hdnIsSearchActive.Value == "0" ? -1 : Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue),
                         hdnIsSearchActive.Value == "0" ? -1 : Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchITAmtFrm.Text),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchITAmtTo.Text),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchSurchargeFrm.Text),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchSurchargeTo.Text),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchEduCessFrm.Text),
                         hdnIsSearchActive.Value == "0" ? 0.0 : Common.ConvertToDouble(txtSrchEduCessTo.Text),
                         hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSrchChallandateFrm.Text),
                         hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSrchChallandateTo.Text),
                         hdnIsChecker.Value == "1");
        // The index 1 and size 10 passed here match the hidden-field values set at the top of this
        // method, so the status text agrees with the page that is loaded next.
        UpdateStatus(1, count, 10);
        LoadChallanPaged(Common.ConvertToInt(selectedPageIndex.Value),
                        Common.ConvertToInt(selectedPageSize.Value),
                         hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                         hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0.0,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
                hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
    }
    /// <summary>
    /// Queues a client script on each load of the update panel: SetStatus on the first request,
    /// SetSearchPanelVisibility on every postback. Both use the same empty key, and only one branch
    /// runs per request.
    /// </summary>
    protected void updatepanelChallan_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            ScriptManager.RegisterStartupScript(this, typeof(Page), "", "SetStatus();", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, typeof(Page), "", "SetSearchPanelVisibility();", true);
        }
    }
    /// <summary>
    /// Clears the entry form for a new challan. The "-1" written to hdnChallanID is what
    /// btnSave_Click later reads to choose an insert, an INSERT audit type and the "Addition"
    /// wording in the audit text.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        btnCheckAmountAvailable.Visible = false;
        txtChallanSerialNo.Text = string.Empty;
        lblAvalAmount.Text = string.Empty;
        hdnChallanID.Value = "-1";
        // Clears the serial number that btnSave_Click uses for the detail-change audit entry, so a
        // new record never writes an entry for the challan edited before it.
        this.ViewState["serialno"] = null;


        // The Save button is enabled only if the user has Save access for this form's challan
        // screen and the first load's checks left it enabled. Any other form type leaves the
        // button in its earlier state, as far as those checks allow.
        if (formType == "Form24")
        {
            btnSave.Enabled = CheckAccessForControl("F24QCha", "Save");
        }
        else if (formType == "Form26")
        {
            btnSave.Enabled = CheckAccessForControl("F26QCha", "Save");
        }
        else if (formType == "Form27")
        {
            btnSave.Enabled = CheckAccessForControl("F27QCha", "Save");
        }
        else if (formType == "Form27E")
        {
            btnSave.Enabled = CheckAccessForControl("F27EQCha", "Save");
        }
        // ViewState["Save"] must hold a bool by this point, or the cast throws. The AND can only
        // turn the button off, never back on.
        btnSave.Enabled &= (bool)ViewState["Save"];
        txtTotalAmount.Text = "";

    }

    /// <summary>
    /// Handles the Click event of the btnSave control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void btnSave_Click(object sender, System.EventArgs e)
    {
        btnCheckAmountAvailable.Visible = false;
        string MonthLocked = string.Empty;

        // Sets hdnIsQuarterLocked, which is read further down. The call must stay before that
        // check, or a lock set since the last request would be missed.
        IsQuarterLocked();
        if (IsCorp)
        {
            if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
            {

            }
            else
            {
                // For a non-super-admin in the IsCorp mode, only the one bank code written here is
                // accepted. Any other code stops the save and puts focus back on the field.
                if (txtBankCode.Text != "0350218")
                {
                    BasePage.ShowAlertMessage("BSR code not allowed.\\nPlease contact Head Office.");
                    txtBankCode.Focus();
                    return;
                }
            }
        }
        if (IsSBP)
        {
            if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
            {

            }
            else
            {
                // Only non-super-admins in the IsSBP mode get a month-lock list. Everyone else
                // keeps the empty string, and Contains on it is false for the three-letter month
                // below, so the save goes on.
                MonthLocked = IsMonthLocked();
            }
        }
        dateeditPaidDate.Text = dateeditPaidDate.Text == "" ? Common.DefaultDate.ToString("dd/MM/yyyy") : dateeditPaidDate.Text;

        // The month check takes the first three characters of the "MMM/dd/yyyy" form of the paid
        // date, such as "May" for a May date, and looks for them in the lock list. An empty paid
        // date is checked with the default date's month.
        if (!MonthLocked.Contains(Convert.ToDateTime(dateeditPaidDate.Text).ToString("MMM/dd/yyyy").Substring(0, 3)))
        {
            dateeditPaidDate.Text = dateeditPaidDate.Text == Common.DefaultDate.ToString("dd/MM/yyyy") ? "" : dateeditPaidDate.Text;
            if (hdnIsQuarterLocked.Value != "1")
            {
                if (hdnChallanID.Value != "-1" && new ChallanFacade().IsAutoGeneratedChallan(hdnChallanID.Value, -1, -1))
                {
                    if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                    {

                    }
                    else
                    {
                        if (!(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.F27ECHA_Chlln_AccOffFEcheck]))
                        {
                            BasePage.ShowAlertMessage("Since the Selected Challan is AutoGenerated.\\nUser cannot Save it Manually");
                            return;
                        }
                    }
                }
                bool isSaved = false;
                int result = 0;
                // Any section whose text contains "4LC" needs the deductor category to be "M" or
                // "K". Any other category, or none, stops the save with the message below.
                if (cmbNatureOfPayment.SelectedItem.Text.Contains("4LC"))
                {
                    string catCode = new DeductorFacade().GetDeductorDetail(SessionHelper.Current.SelectedBranchID, (int)_formType, _quarter).CategoryCode;
                    if ((catCode == "M") || (catCode == "K"))
                    {

                    }
                    else
                    {
                        BasePage.ShowAlertMessage("Section code 194LC is allowed only for deductor category \"Company\" and  \"Branch/Division of company\".");
                        return;
                    }
                }

                // The Challan is built from the form. ChallanID stays -1 for a new record, and
                // each Last* field is set equal to its current value.
                Challan objChallan = new Challan();
                objChallan.BranchID = SessionHelper.Current.SelectedBranchID;
                objChallan.FormType = _formType;
                objChallan.Quarter = _quarter;
                objChallan.ChallanID = Common.ConvertToInt(hdnChallanID.Value);
                objChallan.EReturnID = 0;
                objChallan.LinkDeductionCount = 0;
                objChallan.IsNillChallan = "N";
                objChallan.IsUpdateChallan = 0;
                objChallan.IncomeTax = Common.ConvertToDouble(txtIncomeTax.Text);
                objChallan.Surcharge = Common.ConvertToDouble(txtSurchargePaid.Text);
                objChallan.EducationCess = Common.ConvertToDouble(txtEducationCess.Text);
                objChallan.Interest = Common.ConvertToDouble(txtInterestPaid.Text);
                objChallan.Penalty = Common.ConvertToDouble(txtPenaltyPaid.Text);
                objChallan.Others = Common.ConvertToDouble(txtOtherAmount.Text);
                objChallan.TotalChallanAmount = Common.ConvertToDouble(txtTotalAmount.Text);
                objChallan.LastTotalChallanAmount = Common.ConvertToDouble(txtTotalAmount.Text);

                // Convert.ToInt32 throws if the selected value is not numeric, unlike the Common
                // conversions used for the amount boxes.
                objChallan.SectionID = Convert.ToInt32(cmbNatureOfPayment.SelectedItem.Value);

                // Each of the three payment modes fills its own set of fields. OTC keeps the
                // cheque details. SBT clears them and passes null for the cheque date. BT stores
                // the number typed in txtBankChallanNo as the transfer voucher number and leaves
                // the bank challan number empty. A mode that matches none of the three leaves
                // those fields as a new Challan has them.
                if (Convert.ToInt16(cmbModeOfPayment.SelectedItem.Value) == (int)ModeOfPayment.OTC)
                {
                    objChallan.ModeOfPayment = ModeOfPayment.OTC;
                    objChallan.BankChallanNumber = txtBankChallanNo.Text;
                    objChallan.LastBankChallanNumber = txtBankChallanNo.Text;
                    objChallan.ChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.LastChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.ChequeNumber = txtChequeNumber.Text;
                    objChallan.ChequeDate = Common.ConvertToDateTime(dateeditChequeDate.Text);
                    objChallan.ChequeDrawnOn = txtDrawnOn.Text;
                    objChallan.TransferVoucherNumber = "";
                    objChallan.LastTransferVoucherNumber = "";
                    // OTC and SBT parse the bank ID with Convert.ToInt32, which throws if the
                    // hidden field is empty. BT uses Common.ConvertToInt instead.
                    objChallan.BankID = Convert.ToInt32(hdnBankID.Value);
                    objChallan.LastBankID = Convert.ToInt32(hdnBankID.Value);
                    objChallan.TVReceiptNo = "";
                }
                else if (Convert.ToInt16(cmbModeOfPayment.SelectedItem.Value) == (int)ModeOfPayment.SBT)
                {
                    objChallan.ModeOfPayment = ModeOfPayment.SBT;
                    objChallan.BankChallanNumber = txtBankChallanNo.Text;
                    objChallan.LastBankChallanNumber = txtBankChallanNo.Text;
                    objChallan.ChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.LastChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.ChequeNumber = "";
                    objChallan.ChequeDate = Common.ConvertToDateTime(null);
                    objChallan.ChequeDrawnOn = "";
                    objChallan.TransferVoucherNumber = "";
                    objChallan.LastTransferVoucherNumber = "";
                    objChallan.BankID = Convert.ToInt32(hdnBankID.Value);
                    objChallan.LastBankID = Convert.ToInt32(hdnBankID.Value);
                    objChallan.TVReceiptNo = "";
                }
                else if (Convert.ToInt16(cmbModeOfPayment.SelectedItem.Value) == (int)ModeOfPayment.BT)
                {
                    objChallan.ModeOfPayment = ModeOfPayment.BT;
                    objChallan.TransferVoucherNumber = txtBankChallanNo.Text;
                    objChallan.LastTransferVoucherNumber = txtBankChallanNo.Text;
                    objChallan.ChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.LastChallanPaidDate = Common.ConvertToDateTime(dateeditPaidDate.Text);
                    objChallan.BankChallanNumber = "";
                    objChallan.LastBankChallanNumber = "";
                    objChallan.ChequeNumber = "";
                    objChallan.ChequeDate = Common.ConvertToDateTime(dateeditChequeDate.Text);
                    objChallan.ChequeDrawnOn = "";
                    objChallan.BankID = Common.ConvertToInt(hdnBankID.Value);
                    objChallan.LastBankID = Common.ConvertToInt(hdnBankID.Value);
                    // The TV receipt number is stored for every financial-year value except the
                    // one literal tested here. For that value an empty string is saved.
                    if (hdnFinYear.Value != "2009")
                    {
                        objChallan.TVReceiptNo = txtTVReceiptNo.Text;
                    }
                    else
                    {
                        objChallan.TVReceiptNo = "";
                    }
                }
                objChallan.IsCompany = rdlCompanies.Checked;
                objChallan.DateOfDebit = Common.DefaultDate;
                objChallan.TransactionReferenceNumber = "";

                objChallan.Fee = Common.ConvertToDouble(txtFee.Text.Trim());
                objChallan.MinorHead = Common.ConvertToInt(ddlMinorHead.SelectedItem.Value);


                // When audit trail is on, an Audit record is attached to the challan so it is
                // saved along with it. For an edit, the stored challan is read first so the
                // remarks can hold the old and new values side by side.
                if (IsAuditTrial)
                {
                    //Audit Trial  //
                    Audit objAudit = new Audit();
                    CompanyBranch objCompanyBranch = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID);
                    Challan objChallanPrev = null;
                    int serialNo = 0;
                    if (objChallan.ChallanID != -1)
                    {
                        objChallanPrev = new ChallanFacade().GetChallanDetail(objChallan.ChallanID);
                    }

                    //*** GENERATE DETAILS ***//
                    objAudit.AuditDate = System.DateTime.Now;
					// Both the audit type and RecordID come from hdnChallanID, so a new challan is
					// audited as INSERT with RecordID -1.
					objAudit.AuditType = (Common.ConvertToInt(hdnChallanID.Value) == -1) ? AuditType.INSERT : AuditType.MODIFY;
                    // TransStatus is 1 when the licence for the session's financial year grants
                    // the feature tested here, and 2 otherwise.
                    objAudit.TransStatus = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.Reporting_RAddr_ErrRep_CDP_Reconcile]) ? 1 : 2;
                    objAudit.RecordID = Convert.ToInt32(hdnChallanID.Value);
                    objAudit.UserID = SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID;
                    // The remarks are one caret-separated string: branch code, TAN, parent branch
                    // name, Addition or Modification, audit date, user name, serial number, form
                    // type number, then old and new pairs for section name, income tax, surcharge
                    // and total, each field ending in a caret. For an addition the serial is 0 and
                    // each old value equals the new one, because objChallanPrev stays null.
                    details = objCompanyBranch.Code + "^" + SessionHelper.Current.TAN + "^" + objCompanyBranch.ParentBranchName + "^"
                              + ((objChallan.ChallanID != -1) ? "Modification" : "Addition") + "^" + objAudit.AuditDate.ToString("dd/MM/yyyy") + "^"
                              + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + "^" +
                              ((objChallan.ChallanID != -1) ? objChallanPrev.ChallanSerialNo.ToString() : serialNo.ToString()) + "^" + (int)objChallan.FormType + "^"
                              + ((objChallanPrev != null) ? objChallanPrev.SectionName : objChallan.SectionName) + "^" + objChallan.SectionName + "^"
                              + ((objChallanPrev != null) ? objChallanPrev.IncomeTax : objChallan.IncomeTax) + "^" + objChallan.IncomeTax + "^"
                              + ((objChallanPrev != null) ? objChallanPrev.Surcharge : objChallan.Surcharge) + "^" + objChallan.Surcharge + "^"
                              + ((objChallanPrev != null) ? objChallanPrev.TotalChallanAmount : objChallan.TotalChallanAmount) + "^" + objChallan.TotalChallanAmount + "^";
                    objAudit.AuditRemarks = details;

                    objChallan.ChallanAudit = objAudit;
                }
                // When hdnClearSession is "0", the stored selection is dropped before
                // GetCheckedDeductions runs, so the save goes ahead with no deductions.
                if ((hdnClearSession.Value == "0") && (Session["SelectedItems"] != null))
                {
                    Session["SelectedItems"] = null;
                }
                // A null selection saves the challan alone. SaveChallan returns an int here, and
                // any value above zero counts as success.
                if (GetCheckedDeductions() == null)
                {
                    //save challan//////////
                    result = new ChallanFacade().SaveChallan(objChallan);
                    if (result > 0)
                    {
                        // The detail-change audit entry is written only when FindString matches
                        // the token and btnNew_Click has not cleared the serial number held in
                        // ViewState.
                        if (FindString("µCHADETAILUPDµ"))
                        {
                            if (this.ViewState["serialno"] != null)
                                new DeductorFacade().SaveDataAudit("CHADETAILUPD", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Challan Detail Changed, Serial No:" + this.ViewState["serialno"].ToString() + ",Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, SessionHelper.Current.SelectedBranchID);
                        }
                    }
                    BasePage.ShowAlertMessage(result > 0 ? "Record Saved Sucessfully" : "Updating/Saving failed");
                }
                else
                {
                    // Only the Create mode, set by btnFromDeduction_Click, builds links here. The
                    // challan and the checked deductions go to the facade's link overload, which
                    // returns a bool.
                    if (btnDeductionLink.Text == "Create")
                    {
                        List<Deduction> checkedDeductions = GetCheckedDeductions();
                        if (checkedDeductions != null && checkedDeductions.Count > 0)
                        {
                            ChallanDeductionLink objChallanDeductionLink = new ChallanDeductionLink();
                            objChallanDeductionLink.BranchID = SessionHelper.Current.SelectedBranchID;
                            objChallanDeductionLink.Challan = objChallan;
                            List<DeductionLink> objDeductionLinkCol = new List<DeductionLink>();
                            foreach (Deduction objDeduction in checkedDeductions)
                            {
                                DeductionLink objDeductionLink = new DeductionLink();
                                // A DeductionLinkID of -1 marks each link as a new row for the
                                // facade.
                                objDeductionLink.DeductionLinkID = -1;
                                objDeductionLink.Deduction = objDeduction;
                                objDeductionLinkCol.Add(objDeductionLink);
                            }
                            objChallanDeductionLink.DeductionLinks = objDeductionLinkCol;

                            isSaved = new ChallanFacade().SaveChallan(objChallanDeductionLink);

                            if (isSaved)
                            {
                                BasePage.ShowAlertMessage("Record Saved Sucessfully");
                            }
                            else
                            {
                                BasePage.ShowAlertMessage("Updating/Saving failed");
                            }
                        }
                    }
                }

                int pageindex = 0, pagesize = 0, totalrecords = 0;
                // After the save, an edit keeps the search filters and the page the user was on. A
                // new record clears the search and goes back to page 1 with 10 rows.
                // GetChallanCount runs after the flag is set, so the count matches the page load
                // below.
                hdnIsSearchActive.Value = hdnChallanID.Value == "-1" ? "0" : "1";
                totalrecords = GetChallanCount();

                if (hdnChallanID.Value == "-1")
                {
                    hdnSearch.Value = "0";
                    hdnIsSearchActive.Value = "0";
                    ClearSearch();
                    selectedPageIndex.Value = "1";
                    selectedPageSize.Value = "10";
                    pageindex = Convert.ToInt32(selectedPageIndex.Value);
                    pagesize = Convert.ToInt32(selectedPageSize.Value);
                }
                else
                {
                    pageindex = Convert.ToInt32(selectedPageIndex.Value);
                    pagesize = Convert.ToInt32(selectedPageSize.Value);
                    // The page count rounds up. For example, 23 records with 10 per page give (23
                    // - 3) / 10 = 2, plus 1 for the remainder, which is 3. A stored index of 4 is
                    // then pulled back to 3. With no records left, the count and the index both
                    // become 0.
                    int pagecount = ((totalrecords - totalrecords % pagesize) / pagesize) + ((totalrecords % pagesize) > 0 ? 1 : 0);
                    if (pageindex > pagecount)
                    {
                        pageindex = pagecount;
                        selectedPageIndex.Value = pageindex.ToString();
                    }
                }
                LoadChallanPaged(Common.ConvertToInt(selectedPageIndex.Value),
                                        Common.ConvertToInt(selectedPageSize.Value),
                                         hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                                         hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0.0,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
                                hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
                UpdateStatus(pageindex, totalrecords, pagesize);
                // After any outcome of the save, the entry fields, the session selection and the
                // tax sections are reset, so the next entry does not reuse them.
                ClearFields();
                if (Session["SelectedItems"] != null)
                {
                    Session["SelectedItems"] = null;
                }
                LoadTaxSection();
            }
            else
            {
                BasePage.ShowAlertMessage("Quarter is locked, so cannot modify.");
            }
        }
        else if (MonthLocked.Contains(Convert.ToDateTime(dateeditPaidDate.Text).ToString("MMM/dd/yyyy").Substring(0, 3)))
        {
            BasePage.ShowAlertMessage("Month is locked.\\nDetails Cannot be saved.\\n\\nContact administrator to modify records.");
        }
        // These ViewState values belong to the challan just handled. They are cleared on every
        // path that reaches this point, so the next save starts without them.
        this.ViewState["serialno"] = null;
        this.ViewState["itamt"] = null;
        this.ViewState["challandate"] = null;
        this.ViewState["bsrcode"] = null;
    }
    protected void btnFromDeduction_Click(object sender, System.EventArgs e)
    {
        btnCheckAmountAvailable.Visible = false;
        if (hdnChallanID.Value != "-1" && new ChallanFacade().IsAutoGeneratedChallan(hdnChallanID.Value, -1, -1))
        {
            BasePage.ShowAlertMessage("Since the selected Challan is AutoGenerated.\\nYou cannot save it Manually");
            return;
        }
        else
        {
            // The unlinked-deduction filter starts on the page's own quarter. The four hidden
            // flags are reset to their starting values for a new selection.
            cmbUnLinkDeductionQuarter.SelectedValue = ((int)_quarter).ToString();
            hdnIsChecked.Value = "True";
            hdnIsCalculate.Value = "True";
            hdnIsSectionSame.Value = "0";
            hdnISDeducteeCodeSame.Value = "0";
            mvChallan.ActiveViewIndex = 1;
            ClearPopUpFields();
            if (Session["SelectedItems"] != null)
            {
                Session["SelectedItems"] = null;
            }
            selectedPopupPageSize.Value = "10";
            selectedPopupPageIndex.Value = "1";
            hdnChallanSectionID.Value = "-1";
            List<PartPayment> objPartPaymentCol = new List<PartPayment>();
            // An empty list is stored, not null, so that the selection can be added to it; while it
            // stays empty, btnSave_Click saves the challan alone.
            Session["SelectedItems"] = objPartPaymentCol;


            // Loads the first page of unlinked deductions. A section ID of -1 is passed here, just
            // as hdnChallanSectionID was set to -1 above, whereas btnLinkDeduction_Click uses the
            // challan's own section.
            LoadUnLinkDeductionsOnSectionID(-1, 1);
            btnDeductionLink.Text = "Create";

            // For Form24G the deduction code filter is turned off. For every other form type it is
            // turned on.
            if (_formType == FormType.Form24G)
                cmbUnLinkDeductionCode.Enabled = false;
            else
                cmbUnLinkDeductionCode.Enabled = true;

            cmbUnLinkDeductionSection.Enabled = true;
            // In Create mode the amount-to-link label and the four link amount boxes are turned
            // off. btnLinkDeduction_Click turns them on.
            lblAmountToLink.Enabled = false;
            txtLinkDedIncomeTax.Enabled = false;
            txtLinkDedSurcharge.Enabled = false;
            txtLinkDedCess.Enabled = false;
            txtLinkDedTaxDeduction.Enabled = false;

            ClearFields();

        }

    }
    protected void btnLinkDeduction_Click(object sender, System.EventArgs e)
    {
        btnCheckAmountAvailable.Visible = false;
        IsQuarterLocked();
        if (hdnIsQuarterLocked.Value != "1")
        {
            if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && !(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.TchingCDF_Challn_Recon_ChkDEFltRec_NPltBgCorr_AccOffQuoFeCheck_16ADataGen]) && !(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.F27ECHA_Chlln_AccOffFEcheck]))
            {
                if (new ChallanFacade().IsAutoGeneratedChallan(hdnChallanID.Value, -1, -1))
                {
                    BasePage.ShowAlertMessage("Since the selected Challan is AutoGenerated.\\n This option is not allowed");
                    return;
                }
            }

            // The three heads are summed before the view changes. Only a total of exactly zero,
            // for example 0 + 0 + 0, stops the link; any nonzero head lets it go on.
            double incomeTax = Common.ConvertToDouble(txtIncomeTax.Text);
            double surcharge = Common.ConvertToDouble(txtSurchargePaid.Text);
            double educationCess = Common.ConvertToDouble(txtEducationCess.Text);

            if (incomeTax + surcharge + educationCess == 0)
            {
                BasePage.ShowAlertMessage("Selected challan does not have amounts paid under\\nIncome Tax / Surcharge / Education Cess heads.\\nChallan cannot be linked.");
                return;
            }
            mvChallan.ActiveViewIndex = 1;
            hdnIsChecked.Value = "True";
            hdnIsCalculate.Value = "True";
            hdnIsSectionSame.Value = "0";
            ClearPopUpFields();
            if (Session["SelectedItems"] != null)
            {
                Session["SelectedItems"] = null;
            }
            selectedPopupPageSize.Value = "10";
            selectedPopupPageIndex.Value = "1";

            // A new empty selection list replaces any earlier one, so deductions ticked in an
            // earlier visit to the view are not carried over.
            List<PartPayment> objPartPaymentCol = new List<PartPayment>();
            Session["SelectedItems"] = objPartPaymentCol;

            btnDeductionLink.Text = "Link";
            // The challan's own section is stored so the deduction list can be loaded against it.
            // The same value is copied into hdnSectionID just after the load.
            hdnChallanSectionID.Value = cmbNatureOfPayment.SelectedItem.Value;

            if (_formType == FormType.Form24G)
                cmbUnLinkDeductionCode.Enabled = false;
            else
                cmbUnLinkDeductionCode.Enabled = true;
            LoadUnLinkDeductionsOnSectionID(-1, 1);
            hdnSectionID.Value = cmbNatureOfPayment.SelectedItem.Value.ToString();

            // The section filter is reset to its first item, and the amount fields are turned on
            // for linking. LoadChallanAmount comes last, after the controls it fills have been
            // turned on.
            cmbUnLinkDeductionSection.SelectedIndex = 0;
            cmbUnLinkDeductionSection.Enabled = true;
            cmbUnLinkDeductionCode.Enabled = true;
            lblAmountToLink.Enabled = true;
            txtLinkDedIncomeTax.Enabled = true;
            txtLinkDedSurcharge.Enabled = true;
            txtLinkDedCess.Enabled = true;
            txtLinkDedTaxDeduction.Enabled = true;
            LoadChallanAmount();
        }
        else
        {
            BasePage.ShowAlertMessage("Quarter is locked, so cannot link.");
        }

    }
    /// <summary>
    /// Opens view index 3 and trims ddlMonth down to the three months of the page's quarter.
    /// </summary>
    protected void btnException_Click(object sender, System.EventArgs e)
    {
        btnCheckAmountAvailable.Visible = false;
        mvChallan.ActiveViewIndex = 3;

        // Month values follow the calendar. Quarter1 keeps 4 to 6, Quarter2 keeps 7 to 9 and
        // Quarter3 keeps 10 to 12. Any other quarter falls through to the last branch, which keeps
        // 1 to 3.
        if (_quarter == Quarter.Quarter1)
        {
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("1"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("2"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("3"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("7"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("8"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("9"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("10"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("11"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("12"));
        }
        else if (_quarter == Quarter.Quarter2)
        {
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("1"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("2"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("3"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("4"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("5"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("6"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("10"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("11"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("12"));
        }
        else if (_quarter == Quarter.Quarter3)
        {
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("1"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("2"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("3"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("4"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("5"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("6"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("7"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("8"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("9"));
        }
        else
        {
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("4"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("5"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("6"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("7"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("8"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("9"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("10"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("11"));
            ddlMonth.Items.Remove(ddlMonth.Items.FindByValue("12"));
        }
        // Selects the first remaining month. For Quarter1 that is the item with value 4, if it is
        // in the list.
        ddlMonth.SelectedIndex = 0;
        txtParkedAmountOld.Text = string.Empty;
        txtTDSAmount.Text = string.Empty;
    }
}
