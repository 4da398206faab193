// The client side of the Challan Details page. Server controls are found by the end of their
// client id, since the master page prefixes it.
function el(id) {
    return document.getElementById(id) || document.querySelector('[id$="_' + id + '"]');
}

function amount(id) {
    var value = parseFloat(el(id).value);
    return isNaN(value) ? 0 : value;
}

function CalculateTotalAmount() {
    el('txtTotalAmount').value = amount('txtIncomeTax') + amount('txtSurchargePaid') + amount('txtEducationCess')
        + amount('txtInterestPaid') + amount('txtPenaltyPaid') + amount('txtOtherAmount');
}

// Cheque details are for over-the-counter payments, the receipt number for book transfers.
function EnableControls() {
    var mode = el('cmbModeOfPayment') ? el('cmbModeOfPayment').value : '';
    ['txtChequeNumber', 'dateeditChequeDate', 'txtDrawnOn'].forEach(function (id) {
        if (el(id)) el(id).readOnly = mode != '1';
    });
    if (el('txtTVReceiptNo')) el('txtTVReceiptNo').readOnly = mode != '3';
}

// The Make Payment button is for a licence with challan payment.
function DisplayControls() {
    if (el('btnMakePayment')) el('btnMakePayment').style.display = el('hdnIsSIB').value == '1' ? '' : 'none';
}

function SetStatus() {
    el('hdnSearch').value = '0';
    SetSearchPanelVisibility();
}

function SetSearchPanelVisibility() {
    if (el('pnlSearch')) el('pnlSearch').style.display = el('hdnSearch').value == '1' ? '' : 'none';
}

function ShowSearch() {
    el('hdnSearch').value = '1';
    SetSearchPanelVisibility();
}

function ShowQSSData() {
    el('divQSS').style.display = '';
}

function Show() {
    el('divVerification').style.display = '';
}

// A bank is known by its BSR code.
function SetBank() {
    var code = parseInt(el('txtBankCode').value, 10);
    el('hdnBankID').value = isNaN(code) ? '-1' : code;
}

function UpdateCheckBoxStatus() {
    el('hdnIsChecked').value = 'False';
}

function OnDelete() {
    return confirm('Delete the selected challan?');
}

function ConfirmDelete() {
    if (confirm('The selected challan is auto-generated. Delete it?')) __doPostBack('', 'Delete');
}

function ConfirmLinkDed() {
    if (confirm('The deductee type of the selected deductions differs from the challan\'s. Link them?')) __doPostBack('', 'Link Ded');
}

function MakePayment() {
    __doPostBack('', 'MakePayment');
}
