/*
 * Builds the challan details page for one form type and quarter, both read from encrypted
 * query-string values, and redirects home when either is missing or when the form or database
 * license check fails. On the first request it sets hidden fields and flags from the licensed
 * features for the session's financial year and labels or hides controls per form type. It then
 * loads lookup data and challans, and narrows Save, From Deduction and Link Deduction by filing
 * status, bulk lock and user rights, keeping the final states in ViewState. On postbacks it reads
 * the posted event argument to link deductions, delete a challan or make a payment. Every request
 * ends by setting the exception table and payment cell visibility and registering the client
 * script that enables and shows controls.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Jalsano.Framework;
using Jalsano.TDS.Facade;
using Jalsano.TDS.BusinessLayer;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.Errors;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Security;
using Jalsano.WebLicense;

public partial class ChallanDetails : BasePage
{
    #region Data Member

    private UserRoles _userLicences;
    /// <summary>
    /// Parsed from the decrypted Form value on every request; its integer value is what the facade
    /// calls receive as the form type.
    /// </summary>
    private Jalsano.Framework.FormType _formType;
    /// <summary>
    /// Parsed from the decrypted Quarter value on every request and passed as an integer to the
    /// filing, lock and deductor lookups.
    /// </summary>
    private Jalsano.Framework.Quarter _quarter;

    #endregion

    #region Event Handlers

    /// <summary>
    /// Handles the Load event of the Page proper-Challan Details Insertion
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        #region Query String

        Literal stylesheetLink = new Literal();
        // The theme file name comes from the session, so each request links the stylesheet the
        // user chose; the header control is added on every request, postbacks included.
        stylesheetLink.Text = "<link href=\"" + this.Page.ResolveUrl("~/App_Themes/Standard/" + Session["SelectTheme"].ToString()) + "\"  \r\n            type=\"text/css\" rel=\"stylesheet\" />";
        this.Page.Header.Controls.Add(stylesheetLink);
        // Both values are decrypted before use; a missing or undecodable parameter leaves a null
        // that sends the user home below.
        formType = Decrypt_Query_String_Master(Request.QueryString["Form"]);
        String strQuarter = Decrypt_Query_String_Master(Request.QueryString["Quarter"]);
        // Buttons are turned back to the state the first load's checks left them in at the start of
        // every postback, so that a challan's status disables them for that challan only.
        if (btnFromDeduction.Enabled == false)
        {
            btnFromDeduction.Enabled = (bool)ViewState["FromDed"];
        }
        if (btnLinkDeduction.Enabled == false)
        {
            btnLinkDeduction.Enabled = (bool)ViewState["LinkDed"];
        }

        // A string that matches none of the cases below leaves the enum field unchanged and the
        // page carries on.
        if (formType != null && strQuarter != null)
        {
            switch (formType)
            {
                case "Form24":
                    _formType = FormType.Form24;
                    break;
                case "Form26":
                    _formType = FormType.Form26;
                    break;

                case "Form27":
                    _formType = FormType.Form27;
                    break;
                case "Form27E":
                    _formType = FormType.Form27E;
                    break;
            }

            switch (strQuarter)
            {
                case "Quarter1":
                    _quarter = Jalsano.Framework.Quarter.Quarter1;
                    break;
                case "Quarter2":
                    _quarter = Jalsano.Framework.Quarter.Quarter2;
                    break;
                case "Quarter3":
                    _quarter = Jalsano.Framework.Quarter.Quarter3;
                    break;
                case "Quarter4":
                    _quarter = Jalsano.Framework.Quarter.Quarter4;
                    break;
            }
        }
        else
        {
            // Redirect with only a URL ends the request, so none of the code below runs.
            Response.Redirect("~/Shared/Home.aspx");
        }

        #endregion

        // Everything in this block runs on the first request only; later postbacks rely on the
        // control and hidden-field state it leaves behind.
        if (!Page.IsPostBack)
        {
            #region Page Load
            btnCheckAmountAvailable.Visible = false;
            details = "";

            // The quarter is passed to client script as the enum's integer value, not its name.
            hdnQuarter.Value = ((int)_quarter).ToString();


            // Exception is offered for 24Q or to super admins; the Form 27E block further down
            // hides it again.
            btnException.Visible = (_formType == FormType.Form24) || (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin);


            //Hide Challan Payment button for non allocated license
            hdnIsSIB.Value = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ChallanPayment] == true ? "1" : "0";

            //Hide Dashboard button for non allocated license
            hdnisSB.Value = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Scheduling].ToString();

            //Hide Pending Payment % on Audit trail
            IsAuditTrial = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.AuditTrail];

            //Hide IB Integration button for non allocated license
            //if Exclude IB Integration True then show Bank code textbox(IB Integration deavtivated) else show challanbin combo(IB integration activated)
            hdnIsIB.Value = ((Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IBIntegration] == true) && (new Jalsano.TDS.BusinessLayer.Facade.CompanyFacade().IsExcludeChallanBranch(SessionHelper.Current.SelectedBranchID) == false) ? "1" : "0");

            //Enable delete option for branch users having IB-Integration feature
            isSuperAdmin = (Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IBIntegration] == false) ? true : SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin;

            // Form 27E pages call the same field a transaction rather than a payment.
            lblNatureOfPayment.Text = _formType == FormType.Form27E ? "Nature of Transaction" : "Nature of Payment";
            hdnIsUCO.Value = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.UCO] == true ? "1" : "0";

            //SBP tally recon
            hdnIsJK.Value = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.SBJK] == true ? "1" : "0";
            // These two flags come straight from the license and are not changed later in this
            // method.
            IsSBP = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.SBP];
            IsCorp = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Corp];

            //For TDS Client to enable Pending Payment % to authorized Users
            if (hdnIsJK.Value == "1")
            {
                // Having the SBJK feature turns on the audit-trail flag even when the license
                // leaves AuditTrail off.
                IsAuditTrial = true;
            }

            if (Session["IsChecker"] != null)
            {
                hdnIsChecker.Value = Session["IsChecker"].ToString();
            }
            // Checkers only review, so the navigation rows and search panel are hidden for them.
            if (hdnIsChecker.Value == "1")
            {
                trnavtbl1.Visible = false;
                trnavtbl2.Visible = false;
                trnavtbl3.Visible = false;
                pnlSearch.Visible = false;
            }

            // 24Q and 27Q show a fixed label in place of the form type dropdown; 26Q keeps the
            // dropdown and 27E changes neither control here.
            if (_formType == FormType.Form24) //F24Q
            {
                ddlFormType.Visible = false;
                lblFormType.Visible = true;
                lblFormType.Text = "24Q";
            }
            else if (_formType == FormType.Form26) //F26Q
            {
                lblFormType.Visible = false;
            }
            else if (_formType == FormType.Form27) //F27Q
            {
                ddlFormType.Visible = false;
                lblFormType.Visible = true;
                lblFormType.Text = "27Q";
            }

            // Converting the enum gives its name, for example Form24, for client script to read.
            hdnFormType.Value = Convert.ToString(_formType);

            // Each redirect ends the request, so a page the license does not cover never loads any
            // data.
            if (CheckLicenseForForm(_formType) == false)
            {
                Response.Redirect("~/Shared/Home.aspx");
            }
            else if (CheckDatabaseLicence() == false)
            {
                Response.Redirect("~/Shared/Home.aspx");
            }

            ((SaralTDS)this.Master).PanelHeader = string.Format("{0}Q -> {1} -> {2}", formType, strQuarter, "Challan Details");

            // A filed regular or correction return makes the page view-only; Save stays disabled
            // because the later rights checks can only AND it further.
            if (new CommonFacade().IsEReturnGenerated(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter))
            {
                lblNote.Visible = true;
                lblNote.Text = "Note : Regular / Correction return filed . Data can only be viewed.";
                btnNew.Enabled = false;
                btnSave.Enabled = false;

                hdnIsEReturnGenerated.Value = "Y";
            }
            else
            {
                lblNote.Visible = false;
                lblNote.Text = "";
                btnNew.Enabled = true;

                // The same rights key per form is checked again further down, together with From
                // Deduction and Link Deduction.
                if (formType == "Form24")
                {
                    btnSave.Enabled = this.CheckAccessForControl("F24QCha", "Save");
                }
                else if (formType == "Form26")
                {
                    btnSave.Enabled = this.CheckAccessForControl("F26QCha", "Save");
                }
                else if (formType == "Form27")
                {
                    btnSave.Enabled = this.CheckAccessForControl("F27QCha", "Save");
                }
                else if (formType == "Form27E")
                {
                    btnSave.Enabled = this.CheckAccessForControl("F27EQCha", "Save");
                }

                hdnIsEReturnGenerated.Value = "N";
            }

            hdnFinYear.Value = SessionHelper.Current.FinYear;

            // Every amount box recalculates the total in the browser on each key release, so the
            // total stays in step while typing.
            txtIncomeTax.Attributes.Add("onKeyUp", "CalculateTotalAmount();");
            txtSurchargePaid.Attributes.Add("onKeyUp", "CalculateTotalAmount();");
            txtEducationCess.Attributes.Add("onKeyUp", "CalculateTotalAmount();");
            txtInterestPaid.Attributes.Add("onKeyUp", "CalculateTotalAmount();");
            txtPenaltyPaid.Attributes.Add("onKeyUp", "CalculateTotalAmount();");
            txtOtherAmount.Attributes.Add("onKeyUp", "CalculateTotalAmount();");

            // The loaders fill lists and grids first; ClearFields runs last so the entry fields
            // start empty.
            IsEreturnFiled();
            IsDeductorAvailable();
            LoadTaxSection();
            LoadDefaultSettings();
            LoadAllChallanDetails();
            ClearFields();

            // Company and non-company choices are turned off for 24Q.
            rdlNonCompanies.Enabled = rdlCompanies.Enabled = !(_formType == FormType.Form24);

            // A quarter locked for bulk challans disables Save, From Deduction and Link Deduction.
            if (new ChallanFacade().LockUnlock(SessionHelper.Current.SelectedBranchID, (int)_formType, (int)_quarter))
            {
                btnSave.Enabled = false;
                btnFromDeduction.Enabled = false;
                btnLinkDeduction.Enabled = false;
                // The bulk note appears only when the filed-return note is hidden, so the page
                // never shows both.
                if (lblNote.Visible == false)
                {
                    lblBulk.Visible = true;
                    lblBulk.Text = "Note:Data can only be viewed. Quarter has locked in Bulk challan ";
                }
            }

            // The deductor's status ID goes into a hidden field for the client-side challan lock
            // and unlock handling.
            hdnDeductorStatus.Value = new DeductorFacade().GetDeductorDetail(Common.ConvertToInt(SessionHelper.Current.SelectedBranchID), (int)_formType, _quarter).StatusID.ToString();// challlan detail lock/unlock feature added.

            #region Form 27E label changes

            // Form 27E deals with collections, so the deduction wording becomes collection
            // wording.
            if (_formType == Jalsano.Framework.FormType.Form27E)
            {
                btnFromDeduction.Text = "From Col";
                lblTaxDed.Text = "Tax Collected from";
                btnLinkDeduction.Text = "Link Col";
                btnException.Visible = false;
            }

            #endregion

            // These rights checks run after the filing and lock checks, and can only disable Save,
            // From Deduction and Link Deduction further.
            if (formType == "Form24")
            {
                btnSave.Enabled &= this.CheckAccessForControl("F24QCha", "Save");
                btnFromDeduction.Enabled &= this.CheckAccessForControl("F24QCha", "FromDed");
                btnLinkDeduction.Enabled &= this.CheckAccessForControl("F24QCha", "LinkDed");
            }
            else if (formType == "Form26")
            {
                btnSave.Enabled &= this.CheckAccessForControl("F26QCha", "Save");
                btnFromDeduction.Enabled &= this.CheckAccessForControl("F26QCha", "FromDed");
                btnLinkDeduction.Enabled &= this.CheckAccessForControl("F26QCha", "LinkDed");
            }
            else if (formType == "Form27")
            {
                btnSave.Enabled &= this.CheckAccessForControl("F27QCha", "Save");
                btnFromDeduction.Enabled &= this.CheckAccessForControl("F27QCha", "FromDed");
                btnLinkDeduction.Enabled &= this.CheckAccessForControl("F27QCha", "LinkDed");
            }
            else if (formType == "Form27E")
            {
                btnSave.Enabled &= this.CheckAccessForControl("F27EQCha", "Save");
                btnFromDeduction.Enabled &= this.CheckAccessForControl("F27EQCha", "FromDed");
                btnLinkDeduction.Enabled &= this.CheckAccessForControl("F27EQCha", "LinkDed");
            }
            // These stored states are what the restore step at the top of each postback reads back
            // for From Deduction and Link Deduction.
            ViewState["Save"] = btnSave.Enabled;
            ViewState["FromDed"] = btnFromDeduction.Enabled;
            ViewState["LinkDed"] = btnLinkDeduction.Enabled;

            #endregion

        }
        else
        {

            // The posted event argument chooses which server action this postback performs; any
            // other value runs none of them.
            string eventArgument = Request["__EventArgument"];
            if (eventArgument == "Link Ded")
            {
                // The list is taken from the session as it stands, so it must have been stored
                // there before this postback; a missing entry is passed on as null.
                var selectedItems = (List<PartPayment>)Session["SelectedItems"];
                DedChalLinkConfirm(selectedItems);
            }

            // Link Ded, Delete and MakePayment are distinct values, so at most one of these
            // actions runs per postback.
            if (eventArgument == "Delete")
            {
                DeleteChallanDetail(true);
            }
            else if (eventArgument == "MakePayment")
            {
                MakePayment();
            }
        }


        #region Exception table
        // This runs on every request: the table follows the challan payment flag, and without the
        // licensed Exception feature it is always hidden.
        tblException.Visible = _ChallanPayment;
        if (!Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Exception])
        {
            tblException.Visible = false;
        }
        #endregion
        // Visibility follows the session's audit-trail flag on every request, not just the first.
        tdePayment.Visible = SessionHelper.Current.IsAuditTrial;
        // Registered on every request so the client functions run after each load, postbacks
        // included; the fixed key keeps it to one registration per response.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "EnableControls", "EnableControls();DisplayControls();", true);

    }

    #endregion
}
