/*
 * Edits a two-column list of text replacements kept in a comma-separated, Shift_JIS file. The
 * constructor loads the file, if it exists, into a DataTable and binds the grid to it. The save
 * button writes every grid row back to the same file, replacing its contents, and then closes the
 * form. The filename field links the two steps: the constructor sets it, and saving reads it.
 */
namespace WindowsApplication1
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public class Form2 : Form
    {
        private IContainer components;
        private DataGrid dataGrid1;
        private DataGridTableStyle dataGridTableStyle1;
        public string filename;
        private Button button1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is anchored on all four sides, so it resizes with the form, while the button
        /// stays at the lower right.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGrid1 = new DataGrid();
            this.button1 = new Button();
            this.dataGridTableStyle1 = new DataGridTableStyle();
            this.dataGrid1.BeginInit();
            this.SuspendLayout();
            this.dataGrid1.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right) | AnchorStyles.Top;
            this.dataGrid1.DataMember = "";
            this.dataGrid1.HeaderForeColor = SystemColors.ControlText;
            this.dataGrid1.Location = new Point(12, 12);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new Size(348, 249);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.TableStyles.AddRange(new DataGridTableStyle[] { this.dataGridTableStyle1 });
            this.button1.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.button1.Location = new Point(266, 267);
            this.button1.Name = "button1";
            this.button1.Size = new Size(94, 24);
            this.button1.TabIndex = 1;
            this.button1.Text = "保存＆終了";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.dataGridTableStyle1.DataGrid = this.dataGrid1;
            this.dataGridTableStyle1.HeaderForeColor = SystemColors.ControlText;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(372, 300);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.dataGrid1);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Form2";
            this.Text = "Form2";
            this.dataGrid1.EndInit();
            this.ResumeLayout(false);
        }

        public Form2(string filename)
        {
            this.InitializeComponent();
            this.filename = filename;
            base.Text = "定型変換編集 - " + this.filename;
            DataSet dataset = new DataSet("スタイル");
            DataTable table = dataset.Tables.Add("変換一覧");
            DataColumn fromColumn = table.Columns.Add();
            DataColumn toColumn = table.Columns.Add();
            DataGridTableStyle style = new DataGridTableStyle();
            // The style applies only while its MappingName equals the bound table's name;
            // otherwise the grid shows default columns.
            style.MappingName = table.TableName;
            this.dataGrid1.TableStyles.Add(style);
            DataGridTextBoxColumn fromColumnStyle = new DataGridTextBoxColumn();
            DataGridTextBoxColumn toColumnStyle = new DataGridTextBoxColumn();
            // Columns.Add() with no name generates the column names, and the text-box styles bind
            // to the columns through those names.
            fromColumnStyle.MappingName = fromColumn.ColumnName;
            toColumnStyle.MappingName = toColumn.ColumnName;
            fromColumnStyle.HeaderText = "変換する文字";
            toColumnStyle.HeaderText = "置換後の文字";
            // With the layout width of 348, each column gets (348 - 60) / 2 = 144 pixels.
            fromColumnStyle.Width = (this.dataGrid1.Width - 60) / 2;
            toColumnStyle.Width = (this.dataGrid1.Width - 60) / 2;
            style.GridColumnStyles.Add(fromColumnStyle);
            style.GridColumnStyles.Add(toColumnStyle);
            if (File.Exists(this.filename))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(this.filename, Encoding.GetEncoding("Shift_JIS")))
                    {
                        while (!reader.EndOfStream)
                        {
                            // A line without a comma, such as a blank one, is skipped; text after a
                            // second comma is dropped.
                            string[] fields = reader.ReadLine().Split(new char[] { ',' });
                            if (fields.Length < 2)
                            {
                                continue;
                            }
                            table.Rows.Add(new object[] { fields[0], fields[1] });
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Rows read before the failure stay in the table, and the grid is still bound
                    // below.
                    MessageBox.Show("エラーが発生しました。\r\n設定ファイルの内容を確認してください。\r\n" + exception.ToString());
                }
            }
            // Binding happens after loading, so the grid opens with the rows already read; a
            // missing file gives an empty grid.
            this.dataGrid1.SetDataBinding(table.DefaultView, "");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // The false argument overwrites the file, and the file is created if it does not
                // exist.
                using (StreamWriter writer = new StreamWriter(this.filename, false, Encoding.GetEncoding("Shift_JIS")))
                {
                    for (int i = 0; i < this.dataGrid1.BindingContext[this.dataGrid1.DataSource, this.dataGrid1.DataMember].Count; i++)
                    {
                        // An empty cell is written as an empty field. A cell containing a comma
                        // splits into extra fields when the file is read again.
                        writer.WriteLine(this.dataGrid1[i, 0].ToString() + "," + this.dataGrid1[i, 1].ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                // The form stays open with the edits, so saving can be tried again.
                MessageBox.Show(exception.ToString());
                return;
            }
            base.Close();
        }
    }
}
