/*
 * Modal dialog that sends a text message through the ActiveX control that MainForm passes in. On
 * send, the receiver number is first registered with SetRecvPhone, and the message goes out with
 * SendSMS only if that call returns 200. Each outcome is reported in a message box, and both phone
 * boxes accept only digits and control keys.
 */
using AxKTPCBizLib;
using System;
using System.Windows.Forms;

namespace DiningManagerKt
{
    public partial class SmsForm : Form
    {
        private AxKTPCBizX bizX;

        /// <summary>
        /// When true, btnSendSms_Click does nothing; the validation handler below sets it.
        /// </summary>
        private bool isInvalid = false;

        public SmsForm(AxKTPCBizX bizX)
        {
            this.bizX = bizX;
            InitializeComponent();
        }

        private void btnSendSms_Click(object sender, EventArgs e)
        {
            if (isInvalid)
            {
            }
            else
            {
                // Trims leading and trailing spaces from the receiver number. Any status other
                // than 200 stops before SendSMS and shows the code.
                int recvPhoneStatus = bizX.SetRecvPhone(txtReceiverPhoneNo.Text.Trim());

                if (recvPhoneStatus != 200)
                {
                    System.Windows.Forms.MessageBox.Show(
                    string.Format("Error:{0}\n전화번호가 유효하지 않습니다", recvPhoneStatus)
                );
                }
                else
                {
                    // The caller number is passed untrimmed, with null as the second argument.
                    int smsSendStatus = bizX.SendSMS(txtCallerPhoneNo.Text, null, txtMessage.Text);

                    if (smsSendStatus == 200)
                    {
                        System.Windows.Forms.MessageBox.Show("메시지가 전송되었습니다.");
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(
                        string.Format("Error:{0}\n메시지 전송이 실패하였습니다. 다시 시도하십시오", smsSendStatus)
               );
                    }
                }
            }
        }

        private void txtPhoneNo_TypeValidationCompleted(object sender, System.Windows.Forms.TypeValidationEventArgs e)
        {
            ToolTip tooltip = new ToolTip();
            if (!e.IsValidInput)
            {
                tooltip.IsBalloon = true;
                tooltip.InitialDelay = 0;
                tooltip.ShowAlways = true;
                tooltip.Show("유효하지 않은 전화번호입니다.", txtReceiverPhoneNo);
                isInvalid = true;
            }
            else
            {
                tooltip.Hide(txtReceiverPhoneNo);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void phoneNo_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            //숫자와 백스페이스를 제외한 나머지를 바로 처리 
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                // Marking the key handled drops it, so letters and symbols never reach the box
                // while Backspace and other control keys still work.
                e.Handled = true;
            }
        }
    }
}
