namespace DiningManagerKt
{
    partial class SmsForm
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblReceiverPhoneNo = new System.Windows.Forms.Label();
            this.txtMessage = new System.Windows.Forms.RichTextBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.txtReceiverPhoneNo = new System.Windows.Forms.TextBox();
            this.btnSendSms = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblCallerPhoneNo = new System.Windows.Forms.Label();
            this.txtCallerPhoneNo = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblReceiverPhoneNo
            // 
            this.lblReceiverPhoneNo.AutoSize = true;
            this.lblReceiverPhoneNo.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblReceiverPhoneNo.Location = new System.Drawing.Point(20, 71);
            this.lblReceiverPhoneNo.Name = "lblReceiverPhoneNo";
            this.lblReceiverPhoneNo.Size = new System.Drawing.Size(119, 16);
            this.lblReceiverPhoneNo.TabIndex = 2;
            this.lblReceiverPhoneNo.Text = "수신 전화번호 :";
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(145, 110);
            this.txtMessage.MaxLength = 40;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.Size = new System.Drawing.Size(239, 66);
            this.txtMessage.TabIndex = 5;
            this.txtMessage.Text = "";
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblMessage.Location = new System.Drawing.Point(73, 110);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(66, 16);
            this.lblMessage.TabIndex = 4;
            this.lblMessage.Text = "메시지 :";
            // 
            // txtReceiverPhoneNo
            // 
            this.txtReceiverPhoneNo.AllowDrop = true;
            this.txtReceiverPhoneNo.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtReceiverPhoneNo.Location = new System.Drawing.Point(145, 69);
            this.txtReceiverPhoneNo.MaxLength = 11;
            this.txtReceiverPhoneNo.Name = "txtReceiverPhoneNo";
            this.txtReceiverPhoneNo.Size = new System.Drawing.Size(239, 25);
            this.txtReceiverPhoneNo.TabIndex = 3;
            this.txtReceiverPhoneNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.phoneNo_KeyPress);
            // 
            // btnSendSms
            // 
            this.btnSendSms.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnSendSms.Location = new System.Drawing.Point(218, 191);
            this.btnSendSms.Name = "btnSendSms";
            this.btnSendSms.Size = new System.Drawing.Size(86, 28);
            this.btnSendSms.TabIndex = 6;
            this.btnSendSms.Text = "전송";
            this.btnSendSms.UseVisualStyleBackColor = true;
            this.btnSendSms.Click += new System.EventHandler(this.btnSendSms_Click);
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnClose.Location = new System.Drawing.Point(310, 191);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(74, 28);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "닫기";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblCallerPhoneNo
            // 
            this.lblCallerPhoneNo.AutoSize = true;
            this.lblCallerPhoneNo.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblCallerPhoneNo.Location = new System.Drawing.Point(20, 27);
            this.lblCallerPhoneNo.Name = "lblCallerPhoneNo";
            this.lblCallerPhoneNo.Size = new System.Drawing.Size(119, 16);
            this.lblCallerPhoneNo.TabIndex = 0;
            this.lblCallerPhoneNo.Text = "발신 전화번호 :";
            // 
            // txtCallerPhoneNo
            // 
            this.txtCallerPhoneNo.AllowDrop = true;
            this.txtCallerPhoneNo.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtCallerPhoneNo.Location = new System.Drawing.Point(145, 27);
            this.txtCallerPhoneNo.MaxLength = 11;
            this.txtCallerPhoneNo.Name = "txtCallerPhoneNo";
            this.txtCallerPhoneNo.Size = new System.Drawing.Size(239, 25);
            this.txtCallerPhoneNo.TabIndex = 1;
            this.txtCallerPhoneNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.phoneNo_KeyPress);
            // 
            // SmsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(410, 241);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSendSms);
            this.Controls.Add(this.txtCallerPhoneNo);
            this.Controls.Add(this.txtReceiverPhoneNo);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblCallerPhoneNo);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.lblReceiverPhoneNo);
            this.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SmsForm";
            this.ShowIcon = false;
            this.Text = "문자전송";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblReceiverPhoneNo;
        private System.Windows.Forms.RichTextBox txtMessage;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.TextBox txtReceiverPhoneNo;
        private System.Windows.Forms.Button btnSendSms;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblCallerPhoneNo;
        private System.Windows.Forms.TextBox txtCallerPhoneNo;
    }
}
