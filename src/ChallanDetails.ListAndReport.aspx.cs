/*
 * Runs the challan list grid and its popup grid. It handles paging, go-to controls, row
 * Edit/Delete commands, row binding rules, checkbox selection kept in session, and the report
 * selection and preview views. Every paging handler follows the same path: read the page size from
 * selectedPageSize, count matching challans with GetChallanCount, load one page through
 * LoadChallanPaged with the same search filters, then redraw the pager with UpdateStatus and call
 * ClearFields. Hidden fields carry state across postbacks: selectedPageIndex and selectedPageSize
 * hold the pager position, hdnIsSearchActive decides whether the search boxes filter, and
 * hdnIsChecker, hdnIsEReturnGenerated and hdnIsJK shape each row. Selected unlinked deductions
 * live in Session["SelectedItems"] as PartPayment entries; UpdateSession writes checkbox state
 * into that list and UpdateSelectUnselect reads it back onto rebound rows.
 */
using System;
using System.Collections.Generic;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Construction;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessLayer.Service;
using Jalsano.TDS.BusinessObjects;

public partial class ChallanDetails : BasePage

{
    /// <summary>
    /// Sets the popup grid's status label and pager controls for the given page, acting on the
    /// cmbPopUp, txtPopUp and btnPopUp controls. currentPageIndex is 1-based, and pageSize must be
    /// nonzero because the page count divides by it and takes a modulo of it.
    /// </summary>
    private void UpdatePopUpStatus(int currentPageIndex, int totalRowCount, int pageSize)
    {
        // First and last record numbers of the page, 1-based; page 3 with size 10 gives 21 and 30,
        // and the label below clips 30 down to the total when fewer rows exist.
        var startRecord = ((currentPageIndex - 1) * pageSize) + 1;
        var endRecord = startRecord + pageSize - 1;
        // Integer ceiling of totalRowCount / pageSize: with 23 rows and size 10, (23 - 3) / 10 =
        // 2, plus 1 for the remainder, gives 3 pages; 20 rows give exactly 2 with no extra page.
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        if (totalRowCount > 0)
        {
            ////Enable Pagination controls
            cmbPopUpGoTo.Enabled = true;
            txtPopUpGoToPage.Enabled = true;
            // With 23 rows on page 3 of size 10 this reads Showing 21-23 of 23 [Page 3 of 3].
            lblPopUpGridStatus.Text = string.Format("Showing {0}-{1} of {2} [Page {3} of {4}]",
                                            startRecord,
                                            endRecord > totalRowCount ? totalRowCount : endRecord,
                                            totalRowCount,
                                            currentPageIndex,
                                            pages);
        }
        else
        {
            ////Set status label
            lblPopUpGridStatus.Text = "Showing 0-0 of 0 [Page 0 of 0]";

            ////Disable buttons
            btnPopUpFirst.Enabled = false;
            btnPopUpPrevious.Enabled = false;
            btnPopUpNext.Enabled = false;
            btnPopUpLast.Enabled = false;

            ////Disable combo
            cmbPopUpGoTo.Enabled = false;

            ////Reset goto page textbox
            txtPopUpGoToPage.Enabled = false;
            txtPopUpGoToPage.Text = "0";

            // Returning here skips the button logic and the final updates, so with no rows the
            // size combo keeps its previous text while the page box stays at 0.
            return;
        }

        // From here totalRowCount is positive and the four buttons depend on position alone, so a
        // single page (index 1 equal to pages 1) disables all four.
        if (currentPageIndex == 1)
        {
            ////Disable first and previous buttons
            btnPopUpFirst.Enabled = false;
            btnPopUpPrevious.Enabled = false;

            ////If this is the only page, disable Next and Last buttons too
            if (currentPageIndex == pages)
            {
                btnPopUpNext.Enabled = false;
                btnPopUpLast.Enabled = false;
            }
            else
            {
                ////else if this is first page, enable Next and Last buttons
                btnPopUpNext.Enabled = true;
                btnPopUpLast.Enabled = true;
            }
        }
        else
        {
            ////Enable first and previous buttons
            btnPopUpFirst.Enabled = true;
            btnPopUpPrevious.Enabled = true;

            ////If this is last page, disable Next and Last buttons
            if (currentPageIndex == pages)
            {
                btnPopUpNext.Enabled = false;
                btnPopUpLast.Enabled = false;
            }
            else
            {
                ////else if this a intermediate page, enable Next and Last buttons
                btnPopUpNext.Enabled = true;
                btnPopUpLast.Enabled = true;
            }
        }

        ////Update goto textbox and combo
        cmbPopUpGoTo.Text = pageSize.ToString();
        txtPopUpGoToPage.Text = currentPageIndex.ToString();
    }
    /// <summary>
    /// Writes the checkbox state of the current rptrUnlinkedDeduction rows into
    /// Session["SelectedItems"], which must already hold a List&lt;PartPayment&gt;. It runs only
    /// while hdnIsChecked does not read as true and then sets it to True, so repeated calls do
    /// nothing until that field is set back to a false value.
    /// </summary>
    private void UpdateSession()
    {

         

        // Convert.ToBoolean parses the hidden value as the text True or False, ignoring case.
        if (!Convert.ToBoolean(hdnIsChecked.Value))
        {
            // The list is modified in place through this reference and is not reassigned to the
            // session.
            var itemsSelected = (List<PartPayment>)Session["SelectedItems"];

            if (rptrUnlinkedDeduction.Items.Count > 0)
            {
                for (var i = 0; i < rptrUnlinkedDeduction.Items.Count; i++)
                {
                    // Each row must contain controls with these IDs; FindControl returns null for
                    // a missing one and the property reads below would then throw.
                    var chkSelect = ((System.Web.UI.WebControls.CheckBox)rptrUnlinkedDeduction.Items[i].FindControl("chkSelect"));

                    var lblDeductionID = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblDeductionID"));
                    var lblPartPaymentID = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblPartPaymentID"));
                    var lblQuarter = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblQuarter"));

                    // Quarter text maps Quarter1 to 1, Quarter2 to 2, Quarter3 to 3, and any other
                    // text, Quarter4 included, to 4.
                    var partPayment = new PartPayment
                    {
                        DeductionID = Common.ConvertToInt(lblDeductionID.Text),
                        PartPaymentID = Common.ConvertToInt(lblPartPaymentID.Text),
                        Quarter = lblQuarter.Text == "Quarter1" ? 1 : lblQuarter.Text == "Quarter2" ? 2 : lblQuarter.Text == "Quarter3" ? 3 : 4
                    };

                    // A row matches a stored entry only when deduction, part payment and quarter
                    // all agree; FindIndex returns the first such match or -1.
                    var index = itemsSelected.FindIndex(item => item.DeductionID == partPayment.DeductionID
                                                            && item.PartPaymentID == partPayment.PartPaymentID
                                                            && item.Quarter == partPayment.Quarter);

                    // Checked rows are added only if absent, so this method never adds a
                    // duplicate; unchecked rows remove only the first match, and entries for rows
                    // not on the current page stay as they are.
                    if (chkSelect.Checked)
                    {
                        if (index == -1)
                        {
                            itemsSelected.Add(partPayment);
                        }
                    }
                    else
                    {
                        if (index != -1)
                        {
                            itemsSelected.RemoveAt(index);
                        }

                    }
                }

                
            }

            hdnIsChecked.Value = "True";
 
        }
    }
    /// <summary>
    /// Restores checkboxes on the rebound rptrUnlinkedDeduction rows from Session["SelectedItems"],
    /// using the same three-part key as UpdateSession. It only ever sets Checked to true; rows
    /// without a stored match keep whatever state they already have.
    /// </summary>
    private void UpdateSelectUnselect()
    {
        var itemsSelected = (List<PartPayment>)Session["SelectedItems"];

        // Nothing is restored when either the stored list or the repeater is empty.
        if (itemsSelected.Count > 0 && rptrUnlinkedDeduction.Items.Count > 0)
        {
            for (var i = 0; i < rptrUnlinkedDeduction.Items.Count; i++)
            {
                var chkSelect = ((System.Web.UI.WebControls.CheckBox)rptrUnlinkedDeduction.Items[i].FindControl("chkSelect"));

                var lblDeductionID = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblDeductionID"));
                var lblPartPaymentID = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblPartPaymentID"));
                var lblQuarter = ((System.Web.UI.WebControls.Label)rptrUnlinkedDeduction.Items[i].FindControl("lblQuarter"));

                var partPayment = new PartPayment
                {
                    DeductionID = Common.ConvertToInt(lblDeductionID.Text),
                    PartPaymentID = Common.ConvertToInt(lblPartPaymentID.Text),
                    Quarter = lblQuarter.Text == "Quarter1" ? 1 : lblQuarter.Text == "Quarter2" ? 2 : lblQuarter.Text == "Quarter3" ? 3 : 4
                };

                var index = itemsSelected.FindIndex(item => item.DeductionID == partPayment.DeductionID
                                                        && item.PartPaymentID == partPayment.PartPaymentID
                                                        && item.Quarter == partPayment.Quarter);

                if (index != -1)
                {
                    chkSelect.Checked = true;
                }
            }
        }
    }
    /// <summary>
    /// Handles the Edit and Delete commands from the challan list; the command argument carries the
    /// challan ID, and an empty argument makes the handler do nothing.
    /// </summary>
    protected void rptrChallan_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
    {
        if (e.CommandArgument.ToString() != string.Empty)
        {
            if (e.CommandName == "Edit")
            {
                ////Update mode
                btnCheckAmountAvailable.Visible = true; 
                lblAvalAmount.Text = string.Empty;

                WriteToFile("============= START =============");
                WriteToFile("Before LoadTaxSection()");
                LoadTaxSection();
                WriteToFile("After LoadTaxSection()");

                hdnChallanID.Value = e.CommandArgument.ToString();
                WriteToFile("Before LoadChallanDetail()");
                LoadChallanDetail(Common.ConvertToInt(e.CommandArgument));
                WriteToFile("After LoadChallanDetail()");

                // hdnIsUCO is read only after LoadChallanDetail has run. The check passes the
                // stored ID and -1 for its other two arguments; when it returns true, users who
                // are not super admins get a disabled Save button and an alert, while super admins
                // can still save.
                if (hdnIsUCO.Value == "1")
                {
                    WriteToFile("Inside hdnIsUCO.Value = 1");
                    WriteToFile("Before IsAutoGeneratedChallan()");
                    if (new ChallanFacade().IsAutoGeneratedChallan(hdnChallanID.Value, -1, -1))
                    {
                        WriteToFile("After IsAutoGeneratedChallan()");
                        if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                        {
                            btnSave.Enabled = false;
                            ShowAlertMessage("Selected Challan is AutoGenerated. Data can only be viewed");
                        }
                    }
                }
                WriteToFile("============= END =============");
            }
            else if (e.CommandName == "Delete")
            {
                ////Get CID to delete
                hdnChallanID.Value = e.CommandArgument.ToString();

                ////Check if quarter is locked
                IsQuarterLocked();

                // IsQuarterLocked runs first and this branch reads the hidden flag afterwards;
                // only the value 1 blocks the delete. After either outcome Page_Load is called
                // again with this handler's arguments to rebuild the grid.
                if (hdnIsQuarterLocked.Value != "1")
                {
                    ////Delete the selected record
                    DeleteChallanDetail(false);
                }
                else
                {
                    ShowAlertMessage("Quarter is locked. Cannot delete challan.");
                }

                ////Refresh grid
                Page_Load(source, e);
            }
        }
    }
    /// <summary>
    /// Shapes each challan row as it binds: header captions by form type, the optional Minor Head
    /// and transaction status columns, the delete button state, and the edit or view layout for
    /// checkers.
    /// </summary>
    protected void rptrChallan_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
    {
        // Header captions use the collection wording only for FormType.Form27, and every other
        // form type gets the deduction wording. The Minor Head header shows when the session
        // financial year, read as an integer, is above 2012.
        if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Header)
        {
            // Display column headers according to the Page Type
            ((System.Web.UI.WebControls.Label)e.Item.FindControl("lblPaymentNature")).Text = _formType == FormType.Form27 ? "Nature Of Transaction" : "Nature Of Payment";
            ((System.Web.UI.WebControls.Label)e.Item.FindControl("lblDedFrom")).Text = _formType == FormType.Form27 ? "Collected From" : "Deducted From";
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thMinorHead")).Visible = Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012;
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thTransStatus")).Visible = hdnIsJK.Value == "1";
        }

        // Item cells use the same visibility tests as the header so data and header columns stay
        // aligned. For checkers (hdnIsChecker 1) the delete cell is hidden, the edit cell spans
        // two columns to fill its place, and the edit link reads View.
        if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
        {
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tdMinorHead")).Visible = Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012;
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tdTransStatus")).Visible = hdnIsJK.Value == "1"; // visible true for jammu and kashmir

            #region Disable Delete Button for eReturn Generated and add confirmation on delete button click

            System.Web.UI.WebControls.LinkButton deleteButton = e.Item.FindControl("btnDelete") as System.Web.UI.WebControls.LinkButton;

            // With hdnIsEReturnGenerated at Y the button is disabled outright, which also makes
            // the Enabled test of the second block fail, so no access check runs for it.
            if (hdnIsEReturnGenerated.Value == "Y")
            {
                deleteButton.Enabled = false;
            }
            else
            {
                bool hasDeleteAccess = false;
                // Form types not listed here leave hasDeleteAccess false, so no confirmation is
                // attached.
                switch (formType)
                {
                    // Each form type passes its own control key to CheckAccessForControl for the
                    // Delete permission.
                    case "Form24":
                        {
                            hasDeleteAccess = CheckAccessForControl("F24QCha", "Delete");
                            break;
                        }
                    case "Form26":
                        {
                            hasDeleteAccess = CheckAccessForControl("F26QCha", "Delete");
                            break;
                        }
                    case "Form27":
                        {
                            hasDeleteAccess = CheckAccessForControl("F27QCha", "Delete");
                            break;
                        }
                    case "Form27E":
                        {
                            hasDeleteAccess = CheckAccessForControl("F27EQCha", "Delete");
                            break;
                        }
                }

                if (hasDeleteAccess)
                {
                    deleteButton.Attributes.Add("onclick", "return OnDelete()");
                }
            }

            // This second pass sets Enabled to the access result, so the button ends enabled only
            // when the eReturn flag is not Y and the permission check passes; for a form type
            // outside the four cases Enabled is left as it was.
            if (((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnDelete")).Enabled)
            {
                switch (formType)
                {
                    case "Form24":
                        {
                            ((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnDelete")).Enabled = CheckAccessForControl("F24QCha", "Delete");
                            break;
                        }
                    case "Form26":
                        {
                            ((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnDelete")).Enabled = CheckAccessForControl("F26QCha", "Delete");
                            break;
                        }
                    case "Form27":
                        {
                            ((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnDelete")).Enabled = CheckAccessForControl("F27QCha", "Delete");
                            break;
                        }
                    case "Form27E":
                        {
                            ((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnDelete")).Enabled = CheckAccessForControl("F27EQCha", "Delete");
                            break;
                        }
                }
            }
            #endregion

            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("coldelete")).Visible = hdnIsChecker.Value != "1";
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("colEdit")).ColSpan = hdnIsChecker.Value != "1" ? 1 : 2;

            ((System.Web.UI.WebControls.LinkButton)e.Item.FindControl("btnEdit")).Text = hdnIsChecker.Value == "1" ? "View" : "Edit";
        }


    }
    /// <summary>
    /// Jumps to page 1. The search filters apply only while hdnIsSearchActive is 1; otherwise -1, 0
    /// and Common.DefaultDate are passed as the unfiltered defaults.
    /// </summary>
    protected void btnFirst_Click(object sender, EventArgs e)
    {
        var pageSize = Convert.ToInt32(selectedPageSize.Value);
        var totalRowCount = GetChallanCount();
        
        selectedPageIndex.Value = "1";
        LoadChallanPaged(1, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
        
        // The count fetched before the load feeds the pager, and ClearFields runs after every page
        // change in these handlers.
        UpdateStatus(1, totalRowCount, pageSize);
        ClearFields();
    }

    /// <summary>
    /// Moves back one page from the index held in selectedPageIndex; on page 1 the computed index
    /// is 0 and the handler returns without reloading or changing the stored index.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        var pageSize = Convert.ToInt32(selectedPageSize.Value);
        var totalRowCount = GetChallanCount();

        var currentPageIndex = Convert.ToInt32(selectedPageIndex.Value) - 1;

        ////If this this is the first page ignore
        if (currentPageIndex <= 0) return;

        selectedPageIndex.Value = currentPageIndex.ToString();
        LoadChallanPaged(currentPageIndex, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);

        UpdateStatus(currentPageIndex, totalRowCount, pageSize);
        ClearFields();
    }

    /// <summary>
    /// Moves forward one page; with 23 rows at size 10 there are 3 pages, so from page 3 the next
    /// index 4 exceeds pages and nothing is reloaded.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {

        var pageSize = Convert.ToInt32(selectedPageSize.Value);
        var totalRowCount = GetChallanCount();

        ////Determine number of pages
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        var currentPageIndex = Convert.ToInt32(selectedPageIndex.Value) + 1;

        ////If this is the last page ignore
        if (pages < currentPageIndex) return;

        selectedPageIndex.Value = currentPageIndex.ToString();
        LoadChallanPaged(currentPageIndex, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
        
        UpdateStatus(currentPageIndex, totalRowCount, pageSize);
        ClearFields();

    }

    /// <summary>
    /// Jumps to the last page computed from the current count; with no matching rows pages is 0, so
    /// page 0 is requested and UpdateStatus shows the empty state.
    /// </summary>
    protected void btnLast_Click(object sender, EventArgs e)
    {
        var pageSize = Convert.ToInt32(selectedPageSize.Value);
        var totalRowCount = GetChallanCount();

        ////Determine number of pages
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        selectedPageIndex.Value = pages.ToString();
        LoadChallanPaged(pages, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
        
        UpdateStatus(pages, totalRowCount, pageSize);
        ClearFields();
    }

    /// <summary>
    /// Applies a new page size from cmbGoTo while keeping the page number typed in txtGoToPage; a
    /// non-numeric page number returns before the size is stored, so the size change is dropped.
    /// </summary>
    protected void cmbGoTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        //Parse value
        var currentPageIndex = 0;
        if (!int.TryParse(txtGoToPage.Text, out currentPageIndex)) return;

        selectedPageSize.Value = cmbGoTo.Text;
        var pageSize = Convert.ToInt32(selectedPageSize.Value);
       

        var totalRowCount = GetChallanCount();

        ////Determine number of pages
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        // Page numbers beyond the new page count fall back to the last page: 23 rows at size 20
        // give 2 pages, so a requested page 3 becomes 2.
        if (currentPageIndex > pages) currentPageIndex = pages;

        selectedPageIndex.Value = currentPageIndex.ToString();
        LoadChallanPaged(currentPageIndex, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                        hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
        
        // The text box is written before UpdateStatus, which sets it again to the same index
        // whenever rows exist.
        txtGoToPage.Text = currentPageIndex.ToString();

        UpdateStatus(currentPageIndex, totalRowCount, pageSize);
        ClearFields();
    }

    /// <summary>
    /// Loads the page typed into txtGoToPage using the stored page size; non-numeric input or
    /// values below 1 restore the box to the stored index and load nothing.
    /// </summary>
    protected void txtGoToPage_TextChanged(object sender, EventArgs e)
    {
        var pageSize = Convert.ToInt32(selectedPageSize.Value);
        //Parse value
        var currentPageIndex = 0;
        if (!int.TryParse(txtGoToPage.Text, out currentPageIndex))
        {
            txtGoToPage.Text = selectedPageIndex.Value;
            return;
        }
        if (currentPageIndex < 1)
        {
            txtGoToPage.Text = selectedPageIndex.Value;
            return;
        }

        var totalRowCount = GetChallanCount();

        ////Determine number of pages
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        // Values above the page count are clamped: with 23 rows at size 10, typing 9 loads page 3.
        if (currentPageIndex > pages)
        {
            currentPageIndex = pages;
        }

        selectedPageIndex.Value = currentPageIndex.ToString();
        LoadChallanPaged(currentPageIndex, pageSize, hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
                       hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate);
        
        UpdateStatus(currentPageIndex, totalRowCount, pageSize);
        ClearFields();
    }

    /// <summary>
    /// Sets the main grid's status label and pager controls after each load, using cmbGoTo,
    /// txtGoToPage and the First, Previous, Next and Last buttons; pageSize must be nonzero.
    /// </summary>
    private void UpdateStatus(int currentPageIndex, int totalRowCount, int pageSize)
    {
        var startRecord = ((currentPageIndex - 1) * pageSize) + 1;
        var endRecord = startRecord + pageSize - 1;
        // Integer ceiling of rows over size: 40 rows at size 20 leave remainder 0, so no extra
        // page is added and pages is 2.
        var pages = (((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0));

        if (totalRowCount > 0)
        {
            ////Enable Pagination controls
            cmbGoTo.Enabled = true;
            txtGoToPage.Enabled = true;
            lblGridStatus.Text = string.Format("Showing {0}-{1} of {2} [Page {3} of {4}]",
                                            startRecord,
                                            endRecord > totalRowCount ? totalRowCount : endRecord,
                                            totalRowCount,
                                            currentPageIndex,
                                            pages);
        }
        else
        {
            ////Set status label
            lblGridStatus.Text = "Showing 0-0 of 0 [Page 0 of 0]";

            ////Disable buttons
            btnFirst.Enabled = false;
            btnPrevious.Enabled = false;
            btnNext.Enabled = false;
            btnLast.Enabled = false;

            ////Disable combo
            cmbGoTo.Enabled = false;

            ////Reset goto page textbox
            txtGoToPage.Enabled = false;
            txtGoToPage.Text = "0";

            // Returning here skips the cmbGoTo.Text and txtGoToPage index updates at the end, so
            // the text box keeps the 0 set above.
            return;
        }

        // On page 1 First and Previous are disabled, and on the last page Next and Last are
        // disabled; page 2 of 3 enables all four.
        if (currentPageIndex == 1)
        {
            ////Disable first and previous buttons
            btnFirst.Enabled = false;
            btnPrevious.Enabled = false;

            ////If this is the only page, disable Next and Last buttons too
            if (currentPageIndex == pages)
            {
                btnNext.Enabled = false;
                btnLast.Enabled = false;
            }
            else
            {
                ////else if this is first page, enable Next and Last buttons
                btnNext.Enabled = true;
                btnLast.Enabled = true;
            }
        }
        else
        {
            ////Enable first and previous buttons
            btnFirst.Enabled = true;
            btnPrevious.Enabled = true;

            ////If this is last page, disable Next and Last buttons
            if (currentPageIndex == pages)
            {
                btnNext.Enabled = false;
                btnLast.Enabled = false;
            }
            else
            {
                ////else if this a intermediate page, enable Next and Last buttons
                btnNext.Enabled = true;
                btnLast.Enabled = true;
            }
        }

        ////Update goto textbox and combo
        cmbGoTo.Text = pageSize.ToString();
        txtGoToPage.Text = currentPageIndex.ToString();
    }

    /// <summary>
    /// This event is used to show the report selection screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnReport_Click(object sender, EventArgs e)
    {
        // Switches the multiview to view index 2 for report selection and hides the amount check
        // button that the Edit command shows.
        btnCheckAmountAvailable.Visible = false;    //Hide Check Amount Available button
        mvChallan.ActiveViewIndex = 2;

        //Get serial numbers of challans
        var lstChallanSerialNumbers = new ChallanFacade().GetChallanSlNos(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter);

        // When the facade returns null the serial number list keeps its earlier items. The Select
        // entry with value -1 is inserted after DataBind because binding replaces the item list.
        if (lstChallanSerialNumbers != null)
        {
            //Bind ChallanSerialNumbers
            cmbSerialNumber.DataSource = lstChallanSerialNumbers;
            cmbSerialNumber.DataBind();
            cmbSerialNumber.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select", "-1"));
        }
    }

    /// <summary>
    /// This event is used to close the report selection screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnReportClose_Click(object sender, EventArgs e)
    {
        // Returns the multiview to its first view, index 0.
        mvChallan.ActiveViewIndex = 0;
    }

    /// <summary>
    /// This event is fired on preview button to show challan
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnPreview_Click(object sender, EventArgs e)
    {
        //Trigger the javascript for opening the report in a new window.
        BasePage bpage = System.Web.HttpContext.Current.Handler as BasePage;
        // The current handler is used as the page for script registration; if it is not a
        // BasePage, no report window is opened.
        if (bpage != null)
        {
            // A fresh random value is drawn for each preview and its text is passed to every
            // Encrypt_Query_String_Others call, so all query values in one URL share it.
            var secureRandom = new SecureRandom();
            var nRandom = secureRandom.RandomValue(0, 9999);
            var sRandomString = nRandom.ToString();

            // The print checkbox becomes 1 or 0 and is sent as the CDate parameter. The selected
            // serial number goes through Convert.ToInt32, so leaving Select chosen sends -1. The
            // final true argument makes ScriptManager wrap the window.open call in script tags.
            var sCheckPrint = (chkPrintCheck.Checked == true ? "1" : "0");
            System.Web.UI.ScriptManager.RegisterStartupScript(bpage, bpage.GetType(), "OpenReport", "window.open('../ReportViewer/ReportViewer.aspx?rpt=" + Encrypt_Query_String_Others("itns28105n", sRandomString, false) + "&FormNo=" + BasePage.Encrypt_Query_String_Others(System.Convert.ToString(_formType), sRandomString, false) + "&CDate=" + BasePage.Encrypt_Query_String_Others(sCheckPrint, sRandomString, false) + "&quarterID=" + BasePage.Encrypt_Query_String_Others(System.Convert.ToInt16(_quarter).ToString(), sRandomString, false) + "&CSlNo=" + BasePage.Encrypt_Query_String_Others(System.Convert.ToInt32(cmbSerialNumber.SelectedItem.Value).ToString(), sRandomString, false) + "','Reports');", true);
        }
    }

    /// <summary>
    /// This function gets the challan count
    /// </summary>
    /// <returns></returns>
    private int GetChallanCount()
    {
        // The checker flag and the filter defaults match those passed to LoadChallanPaged,
        // so counts and pages agree.
        return new ChallanFacade().GetChallansCount(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchNatureofPayment.SelectedValue) : -1,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToInt(ddlSrchModeofPayment.SelectedValue) : -1,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtFrm.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchITAmtTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeFrm.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchSurchargeTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessFrm.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDouble(txtSrchEduCessTo.Text) : 0,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateFrm.Text) : Common.DefaultDate,
            hdnIsSearchActive.Value == "1" ? Common.ConvertToDateTime(txtSrchChallandateTo.Text) : Common.DefaultDate,
            hdnIsChecker.Value == "1"
            );
    }




    /// <summary>
    /// This method() to clear the search boxes
    /// </summary>
    private void ClearSearch()
    {
        // Empties the search text boxes and resets both dropdowns to their first item;
        // hdnIsSearchActive is not changed here, so whether the filters apply is still decided by
        // that field.
        txtSrchITAmtFrm.Text = string.Empty;
        txtSrchITAmtTo.Text = string.Empty;
        txtSrchSurchargeFrm.Text = string.Empty;
        txtSrchSurchargeTo.Text = string.Empty;
        txtSrchEduCessFrm.Text = string.Empty;
        txtSrchEduCessTo.Text = string.Empty;
        txtSrchChallandateFrm.Text = string.Empty;
        txtSrchChallandateTo.Text = string.Empty;

        ddlSrchModeofPayment.SelectedIndex = 0;
        ddlSrchNatureofPayment.SelectedIndex = 0;
    }

}
