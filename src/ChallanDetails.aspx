<%@ Page Language="C#" MasterPageFile="~/Site.master" AutoEventWireup="true" CodeBehind="ChallanDetails.aspx.cs" Inherits="ChallanDetails" Title="Challan Details" %>
<asp:Content ID="ContentChallan" ContentPlaceHolderID="MainContent" runat="server">
<script type="text/javascript" src="ChallanDetails.js"></script>
<asp:UpdatePanel ID="updatepanelChallan" runat="server" OnLoad="updatepanelChallan_Load">
<ContentTemplate>
<asp:HiddenField ID="hdnChallanID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnBankID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnBankCode" runat="server" />
<asp:HiddenField ID="hdnSectionID" runat="server" />
<asp:HiddenField ID="hdnChallanSectionID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnChallanCode" runat="server" />
<asp:HiddenField ID="hdnLinkChallanType" runat="server" />
<asp:HiddenField ID="hdnIsChallanLinked" runat="server" Value="False" />
<asp:HiddenField ID="hdnTotalDeducted" runat="server" Value="0" />
<asp:HiddenField ID="hdnTransStatus" runat="server" />
<asp:HiddenField ID="hdnFormType" runat="server" />
<asp:HiddenField ID="hdnQuarter" runat="server" />
<asp:HiddenField ID="hdnFinYear" runat="server" />
<asp:HiddenField ID="hdnDeductorStatus" runat="server" />
<asp:HiddenField ID="hdnDefaultModeOfPayment" runat="server" Value="-1" />
<asp:HiddenField ID="hdnIsEReturnGenerated" runat="server" Value="N" />
<asp:HiddenField ID="hdnIsQuarterLocked" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsChecker" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSIB" runat="server" Value="0" />
<asp:HiddenField ID="hdnisSB" runat="server" Value="False" />
<asp:HiddenField ID="hdnIsIB" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsUCO" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsJK" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSearchActive" runat="server" Value="0" />
<asp:HiddenField ID="hdnSearch" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSearchParameterChanged" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsChecked" runat="server" Value="True" />
<asp:HiddenField ID="hdnIsCalculate" runat="server" Value="False" />
<asp:HiddenField ID="hdnIsSectionSame" runat="server" Value="0" />
<asp:HiddenField ID="hdnISDeducteeCodeSame" runat="server" Value="0" />
<asp:HiddenField ID="hdnClearSession" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsDataFound" runat="server" Value="0" />
<asp:HiddenField ID="hdnVerificationStatus" runat="server" />
<asp:HiddenField ID="hdnVerificationDate" runat="server" />
<asp:HiddenField ID="selectedPageIndex" runat="server" Value="1" />
<asp:HiddenField ID="selectedPageSize" runat="server" Value="10" />
<asp:HiddenField ID="selectedPopupPageIndex" runat="server" Value="1" />
<asp:HiddenField ID="selectedPopupPageSize" runat="server" Value="10" />
<asp:HiddenField ID="hdnlastPageIndexPopUp" runat="server" Value="0" />
<asp:MultiView ID="mvChallan" runat="server" ActiveViewIndex="0">
<asp:View ID="vwChallan" runat="server">
    <asp:Label ID="lblNote" runat="server" CssClass="note" Visible="false" />
    <asp:Label ID="lblBulk" runat="server" CssClass="note" Visible="false" />
    <table>
        <tr id="trnavtbl1" runat="server">
            <td>
                <table>
                    <tr>
                        <td>Form</td>
                        <td><asp:Label ID="lblFormType" runat="server" Text="26Q" />
                            <asp:DropDownList ID="ddlFormType" runat="server"><asp:ListItem>24Q</asp:ListItem><asp:ListItem Selected="True">26Q</asp:ListItem><asp:ListItem>27Q</asp:ListItem></asp:DropDownList></td>
                        <td>Challan Serial No.</td>
                        <td><asp:TextBox ID="txtChallanSerialNo" runat="server" /></td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblTaxDed" runat="server" Text="Tax Deducted from" /></td>
                        <td colspan="3"><asp:RadioButton ID="rdlCompanies" runat="server" GroupName="CompanyType" Text="Companies" />
                            <asp:RadioButton ID="rdlNonCompanies" runat="server" GroupName="CompanyType" Text="Non-Companies" Checked="true" /></td>
                    </tr>
                    <tr>
                        <td>Income Tax</td><td><asp:TextBox ID="txtIncomeTax" runat="server" /></td>
                        <td>Surcharge</td><td><asp:TextBox ID="txtSurchargePaid" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>Education Cess</td><td><asp:TextBox ID="txtEducationCess" runat="server" /></td>
                        <td>Interest</td><td><asp:TextBox ID="txtInterestPaid" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>Penalty</td><td><asp:TextBox ID="txtPenaltyPaid" runat="server" /></td>
                        <td>Others</td><td><asp:TextBox ID="txtOtherAmount" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>Fee</td><td><asp:TextBox ID="txtFee" runat="server" /></td>
                        <td>Total</td><td><asp:TextBox ID="txtTotalAmount" runat="server" /></td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblNatureOfPayment" runat="server" Text="Nature of Payment" /></td>
                        <td><asp:DropDownList ID="cmbNatureOfPayment" runat="server" /></td>
                        <td>Minor Head</td>
                        <td><asp:DropDownList ID="ddlMinorHead" runat="server">
                            <asp:ListItem Value="200">200-Payable by Taxpayer</asp:ListItem>
                            <asp:ListItem Value="400">400-Regular Assessment (Raised by I. T, Dept.)</asp:ListItem></asp:DropDownList></td>
                    </tr>
                    <tr>
                        <td>Mode of Payment</td>
                        <td><asp:DropDownList ID="cmbModeOfPayment" runat="server" onchange="EnableControls();" /></td>
                        <td>BSR Code</td>
                        <td><asp:TextBox ID="txtBankCode" runat="server" onchange="SetBank();" /></td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblChallan" runat="server" Text="Challan No." /></td><td><asp:TextBox ID="txtBankChallanNo" runat="server" /></td>
                        <td><asp:Label ID="lblChallanDate" runat="server" Text="Challan Date" /></td><td><asp:TextBox ID="dateeditPaidDate" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>Cheque No.</td><td><asp:TextBox ID="txtChequeNumber" runat="server" /></td>
                        <td>Cheque Date</td><td><asp:TextBox ID="dateeditChequeDate" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>Drawn On</td><td><asp:TextBox ID="txtDrawnOn" runat="server" /></td>
                        <td><asp:Label ID="lblTVReceiptNo" runat="server" Text="TV Receipt No." /></td><td><asp:TextBox ID="txtTVReceiptNo" runat="server" /></td>
                    </tr>
                    <tr>
                        <td id="tdePayment" runat="server" colspan="4">Pending Payment %</td>
                    </tr>
                    <tr id="trApproveReject" runat="server" visible="false">
                        <td colspan="4">
                            <asp:Button ID="btnApprove" runat="server" Text="Approve" OnClick="btnApprove_Click" />
                            <asp:Button ID="btnReject" runat="server" Text="Reject" OnClick="btnReject_Click" />
                            <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                        </td>
                    </tr>
                </table>
            </td>
        </tr>
        <tr id="trnavtbl2" runat="server">
            <td>
                <asp:Button ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" />
                <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <asp:Button ID="btnFromDeduction" runat="server" Text="From Ded" OnClick="btnFromDeduction_Click" />
                <asp:Button ID="btnLinkDeduction" runat="server" Text="Link Ded" OnClick="btnLinkDeduction_Click" />
                <asp:Button ID="btnCheckAmountAvailable" runat="server" Text="Check Amount Available" OnClick="btnCheckAmountAvailable_Click" />
                <asp:Label ID="lblAvalAmount" runat="server" />
            </td>
        </tr>
        <tr id="trnavtbl3" runat="server">
            <td>
                <input type="button" value="Search" onclick="ShowSearch();" />
                <asp:Button ID="btnReport" runat="server" Text="Report" OnClick="btnReport_Click" />
                <asp:Button ID="btnException" runat="server" Text="Exception" OnClick="btnException_Click" />
                <asp:Button ID="btnPANStatus" runat="server" Text="Verify CIN" OnClick="btnPANStatus_Click" />
                <asp:LinkButton ID="lnkChallanStatus" runat="server" Text="Challan Status" OnClick="lnkChallanStatus_Click" />
                <asp:Button ID="btnGetQSS" runat="server" Text="QSS" OnClick="btnGetQSS_Click" />
                <div id="divQSS" style="display: none">
                    Challan status: <asp:Label ID="lblChallanStatus" runat="server" /><br />
                    QSS status: <asp:Label ID="lblQSSStatus" runat="server" />
                </div>
                <div id="divVerification" style="display: none">
                    <asp:Label ID="lblVerStatus" runat="server" /><br />
                    BSR Code: <asp:Label ID="lblVerBSRCode" runat="server" />
                    Challan Date: <asp:Label ID="lblVerChallanDate" runat="server" />
                    Serial No.: <asp:Label ID="lblVerSerNo" runat="server" />
                    Date in OLTAS: <asp:Label ID="lblVerOltasDate" runat="server" /><br />
                    Major Head: <asp:Label ID="lblVerMajorCode" runat="server" /> <asp:Label ID="lblVerMajorCodeDesc" runat="server" /><br />
                    Minor Head: <asp:Label ID="lblVerMinorCode" runat="server" /> <asp:Label ID="lblVerMinorCodeDesc" runat="server" /><br />
                    Section: <asp:Label ID="lblVerSection" runat="server" /> <asp:Label ID="lblVerSectionName" runat="server" />
                </div>
            </td>
        </tr>
    </table>
    <asp:Panel ID="pnlSearch" runat="server">
        Nature of Payment <asp:DropDownList ID="ddlSrchNatureofPayment" runat="server" />
        Mode of Payment <asp:DropDownList ID="ddlSrchModeofPayment" runat="server" /><br />
        Income Tax <asp:TextBox ID="txtSrchITAmtFrm" runat="server" /> to <asp:TextBox ID="txtSrchITAmtTo" runat="server" />
        Surcharge <asp:TextBox ID="txtSrchSurchargeFrm" runat="server" /> to <asp:TextBox ID="txtSrchSurchargeTo" runat="server" /><br />
        Education Cess <asp:TextBox ID="txtSrchEduCessFrm" runat="server" /> to <asp:TextBox ID="txtSrchEduCessTo" runat="server" />
        Challan Date <asp:TextBox ID="txtSrchChallandateFrm" runat="server" /> to <asp:TextBox ID="txtSrchChallandateTo" runat="server" /><br />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
    </asp:Panel>
    <table id="tblrpt" runat="server">
        <tr>
            <td>
                <asp:Panel ID="navPanel" runat="server" ScrollBars="Auto">
                    <asp:Repeater ID="rptrChallan" runat="server" OnItemCommand="rptrChallan_ItemCommand" OnItemDataBound="rptrChallan_ItemDataBound">
                        <HeaderTemplate>
                            <table class="grid"><tr><th colspan="2"></th><th>Sl No</th>
                                <th><asp:Label ID="lblPaymentNature" runat="server" /></th><th><asp:Label ID="lblDedFrom" runat="server" /></th>
                                <th>Income Tax</th><th>Surcharge</th><th>Cess</th><th>Interest</th><th>Penalty</th><th>Others</th><th>Fee</th><th>Total</th>
                                <th id="thMinorHead" runat="server">Minor Head</th><th>Challan No.</th><th>Paid Date</th><th>Cheque No.</th><th>Cheque Date</th>
                                <th>BSR Code</th><th>Linked</th><th>CIN Status</th><th id="thTransStatus" runat="server">Status</th></tr>
                        </HeaderTemplate>
                        <ItemTemplate>
                            <tr><td id="colEdit" runat="server"><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("ChallanID") %>' /></td>
                                <td id="coldelete" runat="server"><asp:LinkButton ID="btnDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("ChallanID") %>' /></td>
                                <td><%# Eval("SlNo") %></td><td><%# Eval("NatureOfPayment") %></td><td><%# Eval("IsCompany") %></td>
                                <td><%# Eval("IncomeTax") %></td><td><%# Eval("Surcharge") %></td><td><%# Eval("EducationCess") %></td><td><%# Eval("Interest") %></td>
                                <td><%# Eval("Penalty") %></td><td><%# Eval("Others") %></td><td><%# Eval("Fee") %></td><td><%# Eval("TotalAmount") %></td>
                                <td id="tdMinorHead" runat="server"><%# Eval("MinorHead") %></td><td><%# Eval("ChallanNumber") %></td><td><%# Eval("PaidDate") %></td>
                                <td><%# Eval("ChequeNumber") %></td><td><%# Eval("ChequeDate") %></td><td><%# Eval("BankBSRCode") %></td><td><%# Eval("IsLinked") %></td>
                                <td><%# Eval("CINStatus") %></td><td id="tdTransStatus" runat="server"><%# Eval("TransactionStatus") %></td></tr>
                        </ItemTemplate>
                        <FooterTemplate></table></FooterTemplate>
                    </asp:Repeater>
                </asp:Panel>
                <asp:Label ID="lblChallanTotal" runat="server" /><br />
                <asp:Button ID="btnFirst" runat="server" Text="First" OnClick="btnFirst_Click" />
                <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" />
                <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
                <asp:Button ID="btnLast" runat="server" Text="Last" OnClick="btnLast_Click" />
                Page size <asp:DropDownList ID="cmbGoTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbGoTo_SelectedIndexChanged">
                    <asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem><asp:ListItem>100</asp:ListItem></asp:DropDownList>
                Go to page <asp:TextBox ID="txtGoToPage" runat="server" AutoPostBack="true" OnTextChanged="txtGoToPage_TextChanged" Columns="4" />
                <asp:Label ID="lblGridStatus" runat="server" />
            </td>
        </tr>
    </table>
</asp:View>
<asp:View ID="vwDeductions" runat="server">
    Deductee <asp:TextBox ID="txtUnLinkDeductionName" runat="server" />
    Quarter <asp:DropDownList ID="cmbUnLinkDeductionQuarter" runat="server">
        <asp:ListItem Value="1">Q1</asp:ListItem><asp:ListItem Value="2">Q2</asp:ListItem><asp:ListItem Value="3">Q3</asp:ListItem><asp:ListItem Value="4">Q4</asp:ListItem></asp:DropDownList>
    Section <asp:DropDownList ID="cmbUnLinkDeductionSection" runat="server" />
    Deductee Code <asp:DropDownList ID="cmbUnLinkDeductionCode" runat="server">
        <asp:ListItem Value="-1">All</asp:ListItem><asp:ListItem Value="1">Company</asp:ListItem><asp:ListItem Value="2">Non-Company</asp:ListItem></asp:DropDownList><br />
    Date <asp:TextBox ID="dateeditUnLinkDeductionFrom" runat="server" /> to <asp:TextBox ID="dateeditUnLinkDeductionTo" runat="server" />
    Tax <asp:TextBox ID="txtSrchTaxDeductedFrom" runat="server" /> to <asp:TextBox ID="txtSrchTaxDeductedTo" runat="server" />
    <asp:RadioButton ID="rbtnHigh" runat="server" GroupName="Order" Text="Highest first" Checked="true" />
    <asp:RadioButton ID="rbtnLow" runat="server" GroupName="Order" Text="Lowest first" />
    <asp:CheckBox ID="chkDefaultSelect" runat="server" Text="Select all" />
    <asp:Button ID="btnPopUpSearch" runat="server" Text="Search" OnClick="btnPopUpSearch_Click" />
    <asp:Panel ID="pnFromLink" runat="server" ScrollBars="Auto">
        <asp:Repeater ID="rptrUnlinkedDeduction" runat="server" OnItemDataBound="rptrUnlinkedDeduction_ItemDataBound">
            <HeaderTemplate>
                <table class="grid"><tr><th></th><th>Sl No</th><th>Deductee</th><th>Quarter</th><th>Section</th><th>Income Tax</th><th>Surcharge</th><th>Cess</th>
                    <th><asp:Label ID="lblTaxDeducted" runat="server" /></th><th><asp:Label ID="lblTaxDeductedDate" runat="server" /></th></tr>
            </HeaderTemplate>
            <ItemTemplate>
                <tr><td><asp:CheckBox ID="chkSelect" runat="server" />
                        <asp:Label ID="lblDeductionID" runat="server" CssClass="hidden" Text='<%# Eval("DeductionID") %>' />
                        <asp:Label ID="lblPartPaymentID" runat="server" CssClass="hidden" Text='<%# Eval("PartPaymentID") %>' /></td>
                    <td><%# Eval("DeductionSerialNo") %></td><td><%# Eval("DeducteeName") %></td><td><asp:Label ID="lblQuarter" runat="server" Text='<%# Eval("Quarter") %>' /></td>
                    <td><%# Eval("SectionName") %></td><td><%# Eval("IncomeTax") %></td><td><%# Eval("Surcharge") %></td><td><%# Eval("EducationCess") %></td>
                    <td><%# Eval("TaxDeducted") %></td><td><%# Eval("DeductedDate") %></td></tr>
            </ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
    <asp:Button ID="btnPopUpFirst" runat="server" Text="First" OnClick="btnPopUpFirst_Click" />
    <asp:Button ID="btnPopUpPrevious" runat="server" Text="Previous" OnClick="btnPopUpPrevious_Click" />
    <asp:Button ID="btnPopUpNext" runat="server" Text="Next" OnClick="btnPopUpNext_Click" />
    <asp:Button ID="btnPopUpLast" runat="server" Text="Last" OnClick="btnPopUpLast_Click" />
    Page size <asp:DropDownList ID="cmbPopUpGoTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbPopUpGoTo_SelectedIndexChanged">
        <asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem><asp:ListItem>100</asp:ListItem></asp:DropDownList>
    Go to page <asp:TextBox ID="txtPopUpGoToPage" runat="server" AutoPostBack="true" OnTextChanged="txtPopUpGoToPage_TextChanged" Columns="4" />
    <asp:Label ID="lblPopUpGridStatus" runat="server" />
    <table>
        <tr><td>Selected</td><td><asp:TextBox ID="txtFromDedIncomeTax" runat="server" /></td><td><asp:TextBox ID="txtFromDedSurcharge" runat="server" /></td>
            <td><asp:TextBox ID="txtFromDedCess" runat="server" /></td><td><asp:TextBox ID="txtFromDedTaxDeduction" runat="server" /></td></tr>
        <tr><td><asp:Label ID="lblAmountToLink" runat="server" Text="Amount to link" /></td><td><asp:TextBox ID="txtLinkDedIncomeTax" runat="server" /></td>
            <td><asp:TextBox ID="txtLinkDedSurcharge" runat="server" /></td><td><asp:TextBox ID="txtLinkDedCess" runat="server" /></td>
            <td><asp:TextBox ID="txtLinkDedTaxDeduction" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnDeductionAmount" runat="server" Text="Calculate" OnClick="btnDeductionAmount_Click" />
    <asp:Button ID="btnDeductionLink" runat="server" Text="Link" OnClick="btnDeductionLink_Click" />
    <asp:Button ID="btnDeductionClose" runat="server" Text="Close" OnClick="btnDeductionClose_Click" />
</asp:View>
<asp:View ID="vwReport" runat="server">
    Challan Serial No. <asp:DropDownList ID="cmbSerialNumber" runat="server" />
    <asp:CheckBox ID="chkPrintCheck" runat="server" Text="Print cheque details" />
    <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClick="btnPreview_Click" />
    <asp:Button ID="btnReportClose" runat="server" Text="Close" OnClick="btnReportClose_Click" />
</asp:View>
<asp:View ID="vwException" runat="server">
    Month <asp:DropDownList ID="ddlMonth" runat="server">
        <asp:ListItem Value="4">April</asp:ListItem><asp:ListItem Value="5">May</asp:ListItem><asp:ListItem Value="6">June</asp:ListItem>
        <asp:ListItem Value="7">July</asp:ListItem><asp:ListItem Value="8">August</asp:ListItem><asp:ListItem Value="9">September</asp:ListItem>
        <asp:ListItem Value="10">October</asp:ListItem><asp:ListItem Value="11">November</asp:ListItem><asp:ListItem Value="12">December</asp:ListItem>
        <asp:ListItem Value="1">January</asp:ListItem><asp:ListItem Value="2">February</asp:ListItem><asp:ListItem Value="3">March</asp:ListItem></asp:DropDownList>
    <asp:Button ID="btnExpMonthShow" runat="server" Text="Show" OnClick="btnExpMonthShow_Click" />
    <asp:Button ID="btnExpClose" runat="server" Text="Close" OnClick="btnExpClose_Click" />
    <table id="tblException" runat="server">
        <tr>
            <td>TDS Amount <asp:TextBox ID="txtTDSAmount" runat="server" />
                Parked Amount <asp:TextBox ID="txtParkedAmountOld" runat="server" />
                Account No. <asp:TextBox ID="txtAccountNo" runat="server" />
                <asp:Button ID="btnGetParked" runat="server" Text="Get Parked" OnClick="btnGetParked_Click" />
                <asp:Button ID="btnUpdateParked" runat="server" Text="Update Parked" OnClick="btnUpdateParked_Click" />
                <input type="button" id="btnMakePayment" value="Make Payment" onclick="MakePayment();" /></td>
        </tr>
    </table>
</asp:View>
</asp:MultiView>
</ContentTemplate>
</asp:UpdatePanel>
</asp:Content>
