/*
 * A window holding a read-only text box that acts as a log. WriteToConsole appends one line per
 * call, and a caller on another thread is sent to the UI thread through a blocking Invoke.
 */
using System;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    public class ConsoleForm : Form
    {
        private System.ComponentModel.IContainer components;
        private RichTextBox richTextBox1;

        public ConsoleForm()
        {
            InitializeComponent();
        }
        
        public void WriteToConsole(string message)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string>(WriteToConsole), message);
            }
            else
            {
                // Reassigns the whole text on every call, so each append costs more as the log
                // grows.
                richTextBox1.Text += message + Environment.NewLine;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            richTextBox1 = new RichTextBox();
            SuspendLayout();
            // 
            // richTextBox1
            // 
            richTextBox1.BackColor = System.Drawing.SystemColors.Desktop;
            richTextBox1.Dock = DockStyle.Fill;
            richTextBox1.ForeColor = System.Drawing.SystemColors.HighlightText;
            richTextBox1.Location = new System.Drawing.Point(0, 0);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.Size = new System.Drawing.Size(757, 487);
            richTextBox1.TabIndex = 0;
            richTextBox1.Text = "";
            // 
            // ConsoleForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.ButtonFace;
            ClientSize = new System.Drawing.Size(757, 487);
            Controls.Add(richTextBox1);
            Name = "ConsoleForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ConsoleForm";
            TopMost = false;
            ResumeLayout(false);
        }
    }
}
