/*
 * Handles the search, paging, export, status and delete actions of a challan list page, where each
 * list handler follows the same order: set the paging hidden fields, ask ChallanFacade for a
 * count, pass it to UpdateStatus, then call LoadChallanPaged for the rows. The hidden field
 * hdnIsSearchActive is the shared switch: at "1" the search controls' values are sent as filters,
 * otherwise the neutral values -1, 0 and Common.DefaultDate are sent. LoadChallanDetail fills the
 * edit form from one challan and keeps a few of its values in ViewState, which DeleteChallanDetail
 * later reads for its month-lock check and its delete log. QSS status comes from
 * ReturnStatusFacade as one '%'-separated string of '^'-separated records, which LoadQSSData
 * filters against the bank code, paid date and bank challan number on the form.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.Framework;
using Jalsano.TDS.ServiceLayer;
using System.Drawing;
using System.IO;
public partial class ChallanDetails : BasePage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Switches mvChallan back to its first view and reloads page 1 at size 10 with whatever filter
    /// state hdnIsSearchActive already holds. The count call tests for "0" and the load call tests
    /// for "1", but both give the same arguments for any value of the field.
    /// </summary>
    protected void btnExpClose_Click(object sender, EventArgs e)
    {
        mvChallan.ActiveViewIndex = 0;
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        // The count must use the same filter values as the LoadChallanPaged call below, or the
        // page total that UpdateStatus shows would not match the rows loaded.
        int challanCount = new ChallanFacade().GetChallansCount(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter,
                                                               (hdnIsSearchActive.Value == "0") ? -1 : Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue),
                                                               (hdnIsSearchActive.Value == "0") ? -1 : Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text),
                                                               (hdnIsSearchActive.Value == "0") ? 0 : Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text),
                                                               (hdnIsSearchActive.Value == "0") ? Jalsano.Framework.Common.DefaultDate : Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text),
                                                               (hdnIsSearchActive.Value == "0") ? Jalsano.Framework.Common.DefaultDate : Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text),
                                                                false);
        // Page 1 and size 10 are passed as literals that match the hidden fields set above, so
        // changing one without the other puts the pager and the grid out of step.
        UpdateStatus(1, challanCount, 10);
        // Page index and size are read back from the hidden fields written a few lines up, so here
        // they are always 1 and 10.
        LoadChallanPaged(Jalsano.Framework.Common.ConvertToInt(selectedPageIndex.Value), Jalsano.Framework.Common.ConvertToInt(selectedPageSize.Value),
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Jalsano.Framework.Common.DefaultDate,
                            (hdnIsSearchActive.Value == "1") ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Jalsano.Framework.Common.DefaultDate);

        // The detail form is cleared only after the list has been reloaded.
        ClearFields();
    }

    /// <summary>
    /// Turns search on and shows page 1 at size 10. Unlike the other handlers, the filter values go
    /// to LoadChallanPaged directly without testing hdnIsSearchActive, because this handler has
    /// just set it to "1".
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        hdnIsSearchActive.Value = "1";
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        // GetChallanCount supplies the total that UpdateStatus pages over, so it has to reflect
        // the same filters passed to LoadChallanPaged below.
        int challanCount = GetChallanCount();
        UpdateStatus(1, challanCount, 10);
        LoadChallanPaged(1, 10, Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue),
                              Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue), Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text),
                              Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text), Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text),
                              Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text), Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text),
                              Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text), Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text),
                              Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text));
        txtSrchITAmtFrm.Focus();
        // Reset to "0" once the current search values have been applied to the list.
        hdnIsSearchParameterChanged.Value = "0";
    }

    /// <summary>
    /// Exports rows for the month chosen in ddlMonth, for the current branch, form type and
    /// financial year, as a spreadsheet download. FinYear is converted to an int before the call.
    /// </summary>
    protected void btnExpMonthShow_Click(object sender, EventArgs e)
    {
        DataTable dt = new TextImportFacade().GetDifferedAmount(Jalsano.Framework.Common.ConvertToInt(ddlMonth.SelectedValue), SessionHelper.Current.SelectedBranchID, (int)_formType, Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear), 0, false);


        // With no rows, no file is sent and an alert is shown instead.
        if (dt.Rows.Count > 0)
        {
            // The GridView is never added to the page. It only turns the DataTable into HTML table
            // markup, which Excel opens because of the attachment header and the ms-excel content
            // type.
            GridView gridview = new GridView();
            gridview.DataSource = dt;
            gridview.DataBind();
            string attachment = "attachment; filename=ExceptionReport.xls";
            // ClearContent discards any output already buffered, so the file holds only the
            // rendered table.
            Response.ClearContent();
            Response.AddHeader("content-disposition", attachment);
            Response.ContentType = "application/ms-excel";
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            gridview.RenderControl(htw);
            Response.Write(sw.ToString());
            // Response.End ends the response here, so the page's own markup is not written after
            // the table.
            Response.End();
        }
        else
        {
            ShowAlertMessage("No Errors found for the Selected month");
        }
    }
    /// <summary>
    /// Empties the search controls and sets the search flag to "0" before counting, so every gated
    /// argument below takes its neutral value and the full, unfiltered list is shown from page 1.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        ClearSearch();
        // Must stay before the count and load calls. Moving it after them would send the previous
        // filter state instead of the unfiltered list.
        hdnIsSearchActive.Value = "0";


        int challanCount = new ChallanFacade().GetChallansCount(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Jalsano.Framework.Common.DefaultDate,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Jalsano.Framework.Common.DefaultDate,
                                                                false);
        UpdateStatus(1, challanCount, 10);
        LoadChallanPaged(Jalsano.Framework.Common.ConvertToInt(selectedPageIndex.Value), Jalsano.Framework.Common.ConvertToInt(selectedPageSize.Value),
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Jalsano.Framework.Common.DefaultDate,
                            hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Jalsano.Framework.Common.DefaultDate);
        // Focus goes back to the first search box so the user can start a new search.
        txtSrchITAmtFrm.Focus();
        hdnIsSearchParameterChanged.Value = "0";
    }

    /// <summary>
    /// Does the same reset as btnClear_Click (unfiltered list, page 1, size 10) but does not move
    /// focus.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        // ClearSearch runs first and the flag is set to "0" before the calls below read it, so -1,
        // 0 and DefaultDate are sent for every filter.
        ClearSearch();
        hdnIsSearchActive.Value = "0";
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        int challanCount = new ChallanFacade().GetChallansCount(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Jalsano.Framework.Common.DefaultDate,
                                                                hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Jalsano.Framework.Common.DefaultDate,
                                                                false);
        UpdateStatus(1, challanCount, 10);
        LoadChallanPaged(Jalsano.Framework.Common.ConvertToInt(selectedPageIndex.Value), Jalsano.Framework.Common.ConvertToInt(selectedPageSize.Value),
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Jalsano.Framework.Common.DefaultDate,
                   hdnIsSearchActive.Value == "1" ? Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Jalsano.Framework.Common.DefaultDate);
        hdnIsSearchParameterChanged.Value = "0";
    }

    /// <summary>
    /// Runs LoadUnMatchAmt with no arguments; it relies only on page and session state.
    /// </summary>
    protected void btnGetParked_Click(object sender, EventArgs e)
    {
        LoadUnMatchAmt();
    }

    protected void btnUpdateParked_Click(object sender, EventArgs e)
    {
        UpdateParkedAmt();
    }

    /// <summary>
    /// Shows the QSS status without the alerts that btnGetQSS_Click adds.
    /// </summary>
    protected void lnkChallanStatus_Click(object sender, EventArgs e)
    {
        ShowQSSData();
    }

    /// <summary>
    /// After ShowQSSData, the placeholder text on lblQSSStatus means no record matched.
    /// hdnIsDataFound then tells whether any QSS data existed at all for the form and quarter.
    /// </summary>
    protected void btnGetQSS_Click(object sender, EventArgs e)
    {
        ShowQSSData();
        // LoadQSSData only ever sets hdnIsDataFound to "1", never back to "0", so this branch
        // depends on the value the field already held before this request.
        if (lblQSSStatus.Text == "< Click QSS to get status >" && hdnIsDataFound.Value == "0")
        {
            ShowAlertMessage("For the current form and quarter QSS data is not present.");
        }
        else if (lblQSSStatus.Text == "< Click QSS to get status >" && hdnIsDataFound.Value == "1")
        {
            ShowAlertMessage("No Record Found.");
        }
    }

    /// <summary>
    /// Sets the challan status label from hdnVerificationStatus (blank becomes "Not Verified") and
    /// the QSS label from the first matching status. It then registers the client function
    /// ShowQSSData() to run when the page loads.
    /// </summary>
    private void ShowQSSData()
    {
        lblChallanStatus.Text = (hdnVerificationStatus.Value == string.Empty) ? "Not Verified" : hdnVerificationStatus.Value;
        string[] qssStatuses = LoadQSSData("RSLCS");
        // Only the first match is shown. For example, if the statuses are {"S1", "S2"}, the label
        // reads "S1 (As on " plus the dd/MM/yyyy date saved by LoadQSSData plus ")". With no
        // match, the placeholder text is shown that btnGetQSS_Click tests for.
        lblQSSStatus.Text = (qssStatuses.Length > 0) ? (qssStatuses[0] + " (As on " + hdnVerificationDate.Value + ")") : "< Click QSS to get status >";
        // Registered under an empty key. The client function has the same name as this server
        // method.
        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "", "ShowQSSData();", true);
    }

    /// <summary>
    /// Returns an empty array when there is no QSS data for the branch, form type, quarter and
    /// financial year, or when parameter is anything other than "RSLCS".
    /// </summary>
    private string[] LoadQSSData(string parameter)
    {
        QSSData qss = new ReturnStatusFacade().GetQSSData(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter, SessionHelper.Current.FinYear);
        string[] statuses = new string[] { };
        if (qss != null)
        {
            hdnIsDataFound.Value = "1";
            // Stored as dd/MM/yyyy text so ShowQSSData can put it in the label unchanged.
            hdnVerificationDate.Value = qss.LastReceivedDate.ToString("dd/MM/yyyy");

            if (parameter == "RSLCS")
            {
                // Each '%' piece is one record whose fields are separated by '^'.
                string[] challanRecord = qss.QSSRecord.Split('%');
                // A record matches when field 1 is "RSLCS", field 3 equals the bank code text,
                // field 4 parses to the same date as the paid-date box, and field 5 equals the
                // bank challan number. Field 14 of each match is returned. Because &&
                // short-circuits, the dates are parsed only for records that pass the first two
                // tests. Every record needs at least six fields for the test to run, and each
                // matching record needs fifteen.
                statuses = challanRecord.Where(a => a.Split('^')[1] == "RSLCS" && a.Split('^')[3] == txtBankCode.Text && Convert.ToDateTime(a.Split('^')[4]) == Convert.ToDateTime(dateeditPaidDate.Text) && a.Split('^')[5] == txtBankChallanNo.Text).Select(a => a.Split('^')[14]).ToArray();
            }

        }
        return statuses;
    }

    /// <summary>
    /// Loads one challan into the edit form and sets the hidden fields, ViewState entries and
    /// button states that the status, linking and delete code read later. The WriteToFile calls
    /// trace how far the method got.
    /// </summary>
    private void LoadChallanDetail(int challanID)
    {
        WriteToFile("====== START LoadChallanDetail =====");
        WriteToFile("Before GetChallanDetail()");
        Challan challanDetail = new ChallanFacade().GetChallanDetail(challanID);
        WriteToFile("After GetChallanDetail()");

        #region "Storing Parameters for Delete in Log File"
        // These values are kept for the delete log and the month-lock check in
        // DeleteChallanDetail. The null-conditional operators store null for each of them when no
        // challan is returned.
        ViewState["serialno"] = challanDetail?.ChallanSerialNo;
        ViewState["itamt"] = challanDetail?.IncomeTax;
        // The paid date is stored as dd/MM/yyyy text, and DeleteChallanDetail later parses it back
        // with Convert.ToDateTime.
        ViewState["challandate"] = challanDetail?.ChallanPaidDate.ToString("dd/MM/yyyy");
        ViewState["bsrcode"] = challanDetail?.BankBSRCode;
        #endregion

        WriteToFile("challanDetail = " + challanDetail);
        if (challanDetail != null)
        {
            // In checker mode the approve/reject row and the first navigation table are shown, and
            // the other navigation tables and the report table are hidden.
            if (hdnIsChecker.Value == "1")
            {
                trApproveReject.Visible = true;
                trnavtbl1.Visible = true;
                trnavtbl2.Visible = false;
                trnavtbl3.Visible = false;
                tblrpt.Visible = false;
            }
            WriteToFile("LoadChallanDetail() = Step 1");
            hdnTotalDeducted.Value = challanDetail.TotalDedAmount.ToString();


            double avlAmount = Math.Round(challanDetail.IncomeTax + challanDetail.Surcharge + challanDetail.EducationCess - challanDetail.TotalDedAmount, 2);

            // "1" marks a company challan and "2" a non-company one.
            hdnLinkChallanType.Value = challanDetail.IsCompany ? "1" : "2";
            hdnSectionID.Value = challanDetail.SectionID.ToString();
            hdnVerificationStatus.Value = string.Empty;
            txtChallanSerialNo.Text = (challanDetail.ChallanSerialNo).ToString();
            // Zero amounts are shown as blank boxes rather than "0".
            txtIncomeTax.Text = ((challanDetail.IncomeTax != 0) ? challanDetail.IncomeTax.ToString() : "");
            txtSurchargePaid.Text = ((challanDetail.Surcharge != 0) ? challanDetail.Surcharge.ToString() : "");
            txtEducationCess.Text = ((challanDetail.EducationCess != 0) ? challanDetail.EducationCess.ToString() : "");
            txtInterestPaid.Text = ((challanDetail.Interest != 0) ? challanDetail.Interest.ToString() : "");
            txtPenaltyPaid.Text = ((challanDetail.Penalty != 0) ? challanDetail.Penalty.ToString() : "");
            txtOtherAmount.Text = ((challanDetail.Others != 0) ? challanDetail.Others.ToString() : "");
            txtTotalAmount.Text = challanDetail.TotalChallanAmount.ToString();
            txtIncomeTax.Text = challanDetail.IncomeTax.ToString();

            WriteToFile("LoadChallanDetail() = Step 2");
            // FindByValue returns null for a section ID that is not in the list, and IndexOf then
            // gives -1.
            cmbNatureOfPayment.SelectedIndex = cmbNatureOfPayment.Items.IndexOf(cmbNatureOfPayment.Items.FindByValue(challanDetail.SectionID.ToString()));
            WriteToFile("LoadChallanDetail() = Step 3");
            // A section ID missing from the list gets an item added only for 23 and 24. Any other
            // missing ID leaves the list on its first item.
            if (cmbNatureOfPayment.Items.IndexOf(cmbNatureOfPayment.Items.FindByValue(challanDetail.SectionID.ToString())) == -1)
            {
                WriteToFile("LoadChallanDetail() = Step 3a");
                if (challanDetail.SectionID == 23)
                {
                    cmbNatureOfPayment.Items.Add(new ListItem() { Text = "4IA - Payment of rent of Plant & Machinery", Value = challanDetail.SectionID.ToString() });
                }

                if (challanDetail.SectionID == 24)
                {
                    cmbNatureOfPayment.Items.Add(new ListItem() { Text = "4IB - Payment of rent of Plant & Machinery", Value = challanDetail.SectionID.ToString() });
                }
                WriteToFile("LoadChallanDetail() = Step 3b");
            }
            #region 4IA / 4IB payment for Plant & Machinery (Sec 194-I)
            WriteToFile("LoadChallanDetail() = Step 4");
            // Selection runs again after any added item, so sections 23 and 24 end up selected.
            // hdnSectionID takes the list's selected value, which can differ from the challan's
            // SectionID when that ID is still missing.
            cmbNatureOfPayment.SelectedIndex = cmbNatureOfPayment.Items.IndexOf(cmbNatureOfPayment.Items.FindByValue(challanDetail.SectionID.ToString()));
            hdnSectionID.Value = cmbNatureOfPayment.SelectedValue;
            #endregion

            // The mode enum is converted to Int16 and then to text so it matches the numeric item
            // values in the list.
            cmbModeOfPayment.SelectedIndex = cmbModeOfPayment.Items.IndexOf(cmbModeOfPayment.Items.FindByValue(Convert.ToInt16(challanDetail.ModeOfPayment).ToString()));
            WriteToFile("LoadChallanDetail() = Step 5");
            // The transfer voucher number is used when the bank challan number is empty.
            txtBankChallanNo.Text = ((challanDetail.BankChallanNumber != string.Empty) ? challanDetail.BankChallanNumber : challanDetail.TransferVoucherNumber);
            // A paid date equal to Common.DefaultDate is treated as unset and shown blank. The
            // cheque date below follows the same rule.
            dateeditPaidDate.Text = ((challanDetail.ChallanPaidDate != Jalsano.Framework.Common.DefaultDate) ? challanDetail.ChallanPaidDate.ToString("dd/MM/yyyy") : string.Empty);
            // A stored cheque number of "0" is shown as blank.
            txtChequeNumber.Text = (challanDetail.ChequeNumber == "0" ? string.Empty : challanDetail.ChequeNumber);
            dateeditChequeDate.Text = ((challanDetail.ChequeDate != Jalsano.Framework.Common.DefaultDate) ? challanDetail.ChequeDate.ToString("dd/MM/yyyy") : string.Empty);
            txtDrawnOn.Text = challanDetail.ChequeDrawnOn;
            WriteToFile("LoadChallanDetail() = Step 6");
            txtBankCode.Text = challanDetail.BankBSRCode.ToString();
            hdnBankCode.Value = challanDetail.BankBSRCode.ToString();
            hdnBankID.Value = challanDetail.BankID.ToString();
            txtTVReceiptNo.Text = (challanDetail.TVReceiptNo);
            // IsLinked is compared with the text "True". Once the challan is linked, its nature of
            // payment cannot be changed.
            cmbNatureOfPayment.Enabled = !challanDetail.IsLinked.Equals("True");
            /* To set CompanyType */
            rdlCompanies.Checked = challanDetail.IsCompany;
            rdlNonCompanies.Checked = !challanDetail.IsCompany;

            // This overwrites the empty value set earlier. ShowQSSData shows "Not Verified" when
            // it is still empty.
            hdnVerificationStatus.Value = challanDetail.CINStatus;
            WriteToFile("LoadChallanDetail() = Step 7");
            // Fee is shown only when it is positive, so a zero or negative fee leaves the box
            // blank.
            txtFee.Text = (challanDetail.Fee > 0 ? challanDetail.Fee.ToString() : string.Empty);

            if (challanDetail.ChallanAudit != null)
            {
                hdnTransStatus.Value = challanDetail.ChallanAudit.TransStatus.ToString();

                // Deduction linking is allowed only for audit status 0 or 2, as far as the first
                // load's checks allow it. Any other status disables it, and status 4 turns the
                // approve button into Delete.
                if (Jalsano.Framework.Common.ConvertToInt(hdnTransStatus.Value) == 2 || Jalsano.Framework.Common.ConvertToInt(hdnTransStatus.Value) == 0)
                {
                    // The FromDed and LinkDed ViewState entries must already hold bools when this
                    // runs, since casting a missing entry fails.
                    btnFromDeduction.Enabled = (bool)ViewState["FromDed"];
                    btnLinkDeduction.Enabled = (bool)ViewState["LinkDed"];
                }
                else
                {
                    btnFromDeduction.Enabled = false;
                    btnLinkDeduction.Enabled = false;
                    // For any status other than TobeDeleted the button text is set back to
                    // "Approve", so a label left from an earlier load does not carry over.
                    btnApprove.Text = challanDetail.ChallanAudit.TransStatus == (int)TransStatus.TobeDeleted ? "Delete" : "Approve";
                }
            }
            ddlMinorHead.SelectedIndex = ddlMinorHead.Items.IndexOf(ddlMinorHead.Items.FindByValue(challanDetail.MinorHead.ToString()));
            // The minor-head list is greyed when the selected mode value is "2". This needs
            // cmbModeOfPayment to have a selected item.
            ddlMinorHead.BackColor = cmbModeOfPayment.SelectedItem.Value == "2" ? Color.FromName("#E5E5E5") : Color.White;
            WriteToFile("LoadChallanDetail() = Step 8");
        }
        else
        {
            // When no challan is found, only the available-amount label is cleared and the other
            // form fields keep their values.
            lblAvalAmount.Text = string.Empty;
        }
        WriteToFile("LoadChallanDetail() = Step 9");
        // Checker mode disables the form fields even when no challan was found.
        if (hdnIsChecker.Value == "1")
        {
            DisableFields();
        }
        // The client-side EnableControls() is registered on every call, whether or not a challan
        // was found.
        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "EnableControls", "EnableControls();", true);
        WriteToFile("LoadChallanDetail() = Step 10");
        WriteToFile("====== END LoadChallanDetail =====");
    }
    /// <summary>
    /// Puts the default mode of payment into a hidden field, with "-1" when no default settings
    /// exist.
    /// </summary>
    private void LoadDefaultSettings()
    {
        DefaultSettings ds = new DefaultSettingsFacade().GetDefaultSettings();
        if (ds != null)
        {
            hdnDefaultModeOfPayment.Value = (Convert.ToInt16(ds.ModeOfPayment)).ToString();
        }
        else
        {
            hdnDefaultModeOfPayment.Value = "-1";
        }
    }

    private void DeleteChallanDetail(bool isPostBack)
    {
        if (!isPostBack && new ChallanFacade().IsAutoGeneratedChallan(hdnChallanID.Value, -1, -1))
        {
            if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "", "ConfirmDelete();", true);
            }
            else
            {
                ShowAlertMessage("Selected Challan is AutoGenerated cannot Delete");
            }
            return;
        }
        bool isTobeDeletedState = false;

        // isUnlocked is the negation of LockUnlock's result, and a locked quarter goes to the
        // alert at the end.
        bool isUnlocked = !new ChallanFacade().LockUnlock(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter);
        if (isUnlocked)
        {
            Audit saveAudit = null;
            // An ID of -1 means no challan is selected, so nothing is deleted and only the session
            // cleanup at the end runs.
            if (Convert.ToInt32(hdnChallanID.Value) != -1)
            {
                #region Audit Trial
                //CALL MUST BE 1ST BEFORE DELETION.
                if (IsAuditTrial)
                {
                    // The challan is read before it is deleted because its fields go into the
                    // audit remarks.
                    Challan challanInfo = new ChallanFacade().GetChallanDetail(Convert.ToInt32(hdnChallanID.Value));
                    saveAudit = new Audit();
                    if (new ChallanFacade().CheckChallanStatus(Convert.ToInt32(hdnChallanID.Value)))
                    {
                        isTobeDeletedState = true;
                        if (challanInfo.ChallanAudit.TransStatus == (int)TransStatus.Pending ||
                            challanInfo.ChallanAudit.TransStatus == (int)TransStatus.Rejected ||
                            challanInfo.ChallanAudit.TransStatus == (int)TransStatus.TobeDeleted)
                        {
                            isTobeDeletedState = true;
                        }
                    }

                    CompanyBranch branchDetails = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID);
                    Challan challan = null;
                    if (challanInfo.ChallanID != -1)
                    {
                        challan = challanInfo;
                    }

                    saveAudit.AuditDate = DateTime.Now;
                    saveAudit.RecordID = challanInfo.ChallanID;
                    saveAudit.AuditType = AuditType.Deletion;
                    // isTobeDeletedState is true exactly when CheckChallanStatus returned true.
                    // Only when hdnIsJK is "1" can that make the audit status TobeDeleted;
                    // otherwise the status is always Deleted.
                    if (hdnIsJK.Value == "1")
                        saveAudit.TransStatus = ((isTobeDeletedState == false) ? (int)TransStatus.Deleted : (int)TransStatus.TobeDeleted);
                    else
                        saveAudit.TransStatus = (int)TransStatus.Deleted;
                    saveAudit.UserID = SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID;
                    // Builds a '^'-separated record: branch code, TAN, parent branch name,
                    // "Deletion", audit date, user name, serial number, then the challan's branch,
                    // form type, quarter, total, section, bank challan number, paid date and
                    // voucher number, and finally "Deleted" or "ToBeDeleted". When challan is
                    // null, its fields become empty segments.
                    details = branchDetails.Code + "^" + SessionHelper.Current.TAN + "^" + branchDetails.ParentBranchName + "^" + "Deletion" + "^" + saveAudit.AuditDate.ToString("dd/MM/yyyy") + "^" +
                                SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + "^" +
                                (challanInfo.ChallanID != -1 ? challanInfo.ChallanSerialNo.ToString() : "") + "^" +
                                challan?.BranchID + "^" + (int?)challan?.FormType + "^" + (int?)challan?.Quarter + "^" + challan?.TotalChallanAmount + "^" + challan?.SectionID + "^" + challan?.BankChallanNumber + "^" +
                                challan?.ChallanPaidDate.ToString("dd/MM/yyyy") + "^" + challan?.TransferVoucherNumber + "^" + ((saveAudit.TransStatus == (int)TransStatus.Deleted) ? "Deleted" : "ToBeDeleted");
                    saveAudit.AuditRemarks = details;
                }
                #endregion
                #region SBP Rule



                // Reloads the form and refreshes the ViewState values that the month check and the
                // delete log read below.
                LoadChallanDetail(Jalsano.Framework.Common.ConvertToInt(hdnChallanID.Value));
                string lockMonth = string.Empty;

                // The month lock is checked only when IsSBP is set and the user is not a super
                // admin. Otherwise lockMonth stays empty and the check is skipped.
                if (IsSBP && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                {
                    lockMonth = IsMonthLocked();
                }

                if (lockMonth != string.Empty)
                {
                    // Formatting the saved date as "MMM/dd/yyyy" and taking three characters gives
                    // the month abbreviation. For example, a March date gives "Mar", and the
                    // delete is refused when lockMonth contains "Mar". The abbreviation follows
                    // the current culture.
                    if (lockMonth.Contains(Convert.ToDateTime(ViewState["challandate"]).ToString("MMM/dd/yyyy").Substring(0, 3)))
                    {
                        ShowAlertMessage("Month is locked.\\nCannot delete details.\\n\\nContact administrator to modify records.");
                        ClearFields();
                        return;
                    }
                }

                #endregion
                // saveAudit is null when the audit trail is off. A false result means the challan
                // could not be deleted because of linked deductions, and the method returns before
                // the session cleanup.
                if (new ChallanFacade().DeleteChallan(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter, Jalsano.Framework.Common.ConvertToInt(hdnChallanID.Value), saveAudit))
                {
                    #region "Log File - Delete Procedure"
                    //Log File
                    if (FindString("µCHADELµ") && ViewState["serialno"].ToString() != null)
                    {
                        new DeductorFacade().SaveDataAudit("CHADEL", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Challan Record Deleted. " + ViewState["serialno"].ToString() + "-" + ViewState["itamt"].ToString() + "-" + ViewState["challandate"].ToString() + "-" + ViewState["bsrcode"].ToString() + ".Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, SessionHelper.Current.SelectedBranchID);
                    }
                    #endregion

                    int pageIndex = Convert.ToInt32(selectedPageIndex.Value);
                    int pageSize = Convert.ToInt32(selectedPageSize.Value);
                    int challanCount = GetChallanCount();
                    // This is a ceiling division. For example, 21 challans at size 10 give
                    // (21-1)/10 + 1 = 3 pages. If a delete leaves 20 while page 3 is shown,
                    // pageCount becomes 2 and the index moves back to 2. With 0 challans left, the
                    // index becomes 0.
                    double pageCount = ((challanCount - (challanCount % pageSize)) / pageSize) + ((challanCount % pageSize) > 0 ? 1 : 0);
                    if (pageIndex > pageCount)
                    {
                        pageIndex = (int)pageCount;
                        selectedPageIndex.Value = pageIndex.ToString();
                    }
                    // The filters here come straight from the search controls and are not gated by
                    // hdnIsSearchActive.
                    LoadChallanPaged(pageIndex, pageSize, Jalsano.Framework.Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue),
                                  Jalsano.Framework.Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue), Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtFrm.Text),
                                  Jalsano.Framework.Common.ConvertToDouble(txtSrchITAmtTo.Text), Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeFrm.Text),
                                  Jalsano.Framework.Common.ConvertToDouble(txtSrchSurchargeTo.Text), Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessFrm.Text),
                                  Jalsano.Framework.Common.ConvertToDouble(txtSrchEduCessTo.Text), Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateFrm.Text),
                                  Jalsano.Framework.Common.ConvertToDateTime(txtSrchChallandateTo.Text));
                    UpdateStatus(pageIndex, challanCount, pageSize);
                    ClearFields();
                }
                else
                {
                    ShowAlertMessage("Selected Challan is linked to certain Deductions(s)\\nwhere e-Return is filed.So cannot delete.");
                    return;
                }
            }
        }
        else
        {
            ShowAlertMessage("Cannot delete Respective quarter has Locked");
        }
        // Clears the stored selection on the paths that reach the end, including a locked quarter
        // and the no-selection case. The early returns skip it.
        if (Session["SelectedItems"] != null)
        {
            Session["SelectedItems"] = null;
        }
    }
}
