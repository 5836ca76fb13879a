/*
 * Settings dialog that loads the first line of config_system.csv into the controls and each line
 * of config_time.csv into a grid row. On 決定 it checks every enabled row, writes both files as
 * Shift-JIS, and has the main window reread and repaint. On 取消 it closes without writing anything.
 */
namespace ObveVo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// 設定画面(Ctrl+E)
    /// config_system.csv と config_time.csv を編集する
    /// </summary>
    public class config : Form
    {
        private Button OKButton;
        private Button CancellButton;
        private Label ColorLabel;
        private TextBox ColorBox;
        private Label FormSizeLabel;
        private ComboBox FormSizeBox;
        private Label CornerLabel;
        private ComboBox CornerBox;
        private Label AidSizeLabel;
        private NumericUpDown AidSizeBox;
        private CheckBox MoveCheck;
        private CheckBox TimerCheck;
        private DataGridView TimeGrid;
        private main mainform;
        private static string path = Application.StartupPath;

        public config(main mf)
        {
            this.InitializeComponent();
            this.mainform = mf;
            // Only the first line is read. Its fields are color, screen size index, corner index
            // and aid size, then the two show flags.
            StreamReader reader = new StreamReader(path + @"\csv\config_system.csv", Encoding.GetEncoding("SHIFT-JIS"));
            string line = reader.ReadLine();
            reader.Close();
            // 空のファイル(初回起動で作られたもの)は未設定のまま開く
            if (line != null)
            {
                string[] sys = line.Split(',');
                this.ColorBox.Text = sys[0];
                this.FormSizeBox.SelectedIndex = int.Parse(sys[1]);
                this.CornerBox.SelectedIndex = int.Parse(sys[2]);
                this.AidSizeBox.Value = int.Parse(sys[3]);
                // 0が表示、1が非表示
                this.MoveCheck.Checked = sys[4] == "0";
                this.TimerCheck.Checked = sys[5] == "0";
            }
            // 有効,ラベル,画像,効果音,時,分,秒
            reader = new StreamReader(path + @"\csv\config_time.csv", Encoding.GetEncoding("SHIFT-JIS"));
            string str = reader.ReadLine();
            while (str != null)
            {
                string[] s = str.Split(',');
                // Column 0 must parse as a bool. OKButton_Click writes true or false there, so
                // saved files read back.
                this.TimeGrid.Rows.Add(bool.Parse(s[0]), s[1], s[2], s[3], s[4], s[5], s[6]);
                str = reader.ReadLine();
            }
            reader.Close();
        }

        private void CancellButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void InitializeComponent()
        {
            this.ColorLabel = new Label();
            this.ColorBox = new TextBox();
            this.FormSizeLabel = new Label();
            this.FormSizeBox = new ComboBox();
            this.CornerLabel = new Label();
            this.CornerBox = new ComboBox();
            this.AidSizeLabel = new Label();
            this.AidSizeBox = new NumericUpDown();
            this.MoveCheck = new CheckBox();
            this.TimerCheck = new CheckBox();
            this.TimeGrid = new DataGridView();
            this.OKButton = new Button();
            this.CancellButton = new Button();
            ((ISupportInitialize) this.AidSizeBox).BeginInit();
            ((ISupportInitialize) this.TimeGrid).BeginInit();
            base.SuspendLayout();
            this.ColorLabel.Location = new Point(12, 15);
            this.ColorLabel.Name = "ColorLabel";
            this.ColorLabel.Size = new Size(100, 20);
            this.ColorLabel.Text = "背景色";
            this.ColorBox.Location = new Point(120, 12);
            this.ColorBox.Name = "ColorBox";
            this.ColorBox.Size = new Size(120, 20);
            this.ColorBox.TabIndex = 0;
            this.FormSizeLabel.Location = new Point(12, 45);
            this.FormSizeLabel.Name = "FormSizeLabel";
            this.FormSizeLabel.Size = new Size(100, 20);
            this.FormSizeLabel.Text = "画面サイズ";
            this.FormSizeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.FormSizeBox.Items.AddRange(new object[] { "1024×600", "1024×768", "1280×800", "最大化" });
            this.FormSizeBox.Location = new Point(120, 42);
            this.FormSizeBox.Name = "FormSizeBox";
            this.FormSizeBox.Size = new Size(120, 20);
            this.FormSizeBox.TabIndex = 1;
            this.CornerLabel.Location = new Point(12, 75);
            this.CornerLabel.Name = "CornerLabel";
            this.CornerLabel.Size = new Size(100, 20);
            this.CornerLabel.Text = "エイドの位置";
            this.CornerBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CornerBox.Items.AddRange(new object[] { "左下", "右下", "左上", "右上" });
            this.CornerBox.Location = new Point(120, 72);
            this.CornerBox.Name = "CornerBox";
            this.CornerBox.Size = new Size(120, 20);
            this.CornerBox.TabIndex = 2;
            this.AidSizeLabel.Location = new Point(12, 105);
            this.AidSizeLabel.Name = "AidSizeLabel";
            this.AidSizeLabel.Size = new Size(100, 20);
            this.AidSizeLabel.Text = "エイドのサイズ";
            this.AidSizeBox.Location = new Point(120, 102);
            this.AidSizeBox.Maximum = 2000;
            this.AidSizeBox.Minimum = 1;
            this.AidSizeBox.Name = "AidSizeBox";
            this.AidSizeBox.Size = new Size(120, 20);
            this.AidSizeBox.TabIndex = 3;
            this.MoveCheck.Location = new Point(280, 12);
            this.MoveCheck.Name = "MoveCheck";
            this.MoveCheck.Size = new Size(200, 24);
            this.MoveCheck.TabIndex = 4;
            this.MoveCheck.Text = "動きボタンを表示";
            this.TimerCheck.Location = new Point(280, 42);
            this.TimerCheck.Name = "TimerCheck";
            this.TimerCheck.Size = new Size(200, 24);
            this.TimerCheck.TabIndex = 5;
            this.TimerCheck.Text = "時間ボタンを表示";
            this.TimeGrid.AllowUserToAddRows = true;
            this.TimeGrid.AllowUserToDeleteRows = true;
            this.TimeGrid.Columns.Add(new DataGridViewCheckBoxColumn());
            this.TimeGrid.Columns.Add("Label", "ラベル");
            this.TimeGrid.Columns.Add("Image", "画像");
            this.TimeGrid.Columns.Add("SE", "効果音");
            this.TimeGrid.Columns.Add("H", "時");
            this.TimeGrid.Columns.Add("Min", "分");
            this.TimeGrid.Columns.Add("S", "秒");
            this.TimeGrid.Columns[0].HeaderText = "有効";
            this.TimeGrid.Location = new Point(12, 135);
            this.TimeGrid.Name = "TimeGrid";
            this.TimeGrid.Size = new Size(635, 250);
            this.TimeGrid.TabIndex = 6;
            this.OKButton.Location = new Point(461, 395);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new Size(90, 30);
            this.OKButton.TabIndex = 7;
            this.OKButton.Text = "決定";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new EventHandler(this.OKButton_Click);
            this.CancellButton.Location = new Point(557, 395);
            this.CancellButton.Name = "CancellButton";
            this.CancellButton.Size = new Size(90, 30);
            this.CancellButton.TabIndex = 8;
            this.CancellButton.Text = "取消";
            this.CancellButton.UseVisualStyleBackColor = true;
            this.CancellButton.Click += new EventHandler(this.CancellButton_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(659, 437);
            base.Controls.Add(this.ColorLabel);
            base.Controls.Add(this.ColorBox);
            base.Controls.Add(this.FormSizeLabel);
            base.Controls.Add(this.FormSizeBox);
            base.Controls.Add(this.CornerLabel);
            base.Controls.Add(this.CornerBox);
            base.Controls.Add(this.AidSizeLabel);
            base.Controls.Add(this.AidSizeBox);
            base.Controls.Add(this.MoveCheck);
            base.Controls.Add(this.TimerCheck);
            base.Controls.Add(this.TimeGrid);
            base.Controls.Add(this.OKButton);
            base.Controls.Add(this.CancellButton);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "config";
            this.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "設定";
            ((ISupportInitialize) this.AidSizeBox).EndInit();
            ((ISupportInitialize) this.TimeGrid).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// 2つのCSVを書き込み、メイン画面に読み直させて閉じる
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            StringBuilder time = new StringBuilder();
            foreach (DataGridViewRow row in this.TimeGrid.Rows)
            {
                // The blank row used for adding entries is not saved.
                if (row.IsNewRow)
                {
                    continue;
                }
                string[] s = new string[7];
                // A checkbox cell that was never touched holds null, which Convert.ToBoolean reads
                // as false, so such a row is saved as disabled.
                s[0] = Convert.ToBoolean(row.Cells[0].Value) ? "true" : "false";
                for (int i = 1; i < s.Length; i++)
                {
                    s[i] = Convert.ToString(row.Cells[i].Value);
                }
                // 有効な行の時・分・秒が整数でないと、次の読み込み(TimeSetCal)で落ちる
                int n;
                // Disabled rows are not checked. This return happens before either file is
                // written, so a refused save leaves both files as they were.
                if (s[0] == "true" && !(int.TryParse(s[4], out n) && int.TryParse(s[5], out n) && int.TryParse(s[6], out n)))
                {
                    MessageBox.Show("「" + s[1] + "」の時・分・秒は整数で入力して下さい。", "警告");
                    return;
                }
                time.AppendLine(string.Join(",", s));
            }
            File.WriteAllText(path + @"\csv\config_time.csv", time.ToString(), Encoding.GetEncoding("SHIFT-JIS"));
            // A combo box with nothing selected gives -1 here. Both flags write 0 for checked,
            // matching how the constructor reads them.
            File.WriteAllText(path + @"\csv\config_system.csv", string.Join(",", new string[] {
                this.ColorBox.Text,
                this.FormSizeBox.SelectedIndex.ToString(),
                this.CornerBox.SelectedIndex.ToString(),
                this.AidSizeBox.Value.ToString(),
                this.MoveCheck.Checked ? "0" : "1",
                this.TimerCheck.Checked ? "0" : "1" }) + Environment.NewLine, Encoding.GetEncoding("SHIFT-JIS"));
            // Both files are complete before the main window rereads them.
            this.mainform.ReadCsvAll();
            this.mainform.Refresh();
            base.Close();
        }
    }
}
