/*
 * Shows a dialog in which the user picks a movement image from a scrollable grid of 140x140 tiles,
 * then passes the choice back to the main form. The constructor fills the grid in one of two ways:
 * from the file names listed in csv\config_move.csv, or from each 000.gif found under
 * image\Animation. PictureBoxAdd places every tile. Each tile keeps its image path in Name and its
 * selected state in Text, and PictureBox_Paint reads both on every repaint. The chosen path stays
 * in the static MovePassName until OK writes it, along with a pattern icon, into controls of the
 * main form.
 */
namespace ObveVo
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public class move : Form
    {
        private IContainer components;
        private Button OKButton;
        private Button CancellButton;
        private Label Choice;
        private Label Pattern;
        private main mainform;
        /// <summary>
        /// Static, so every dialog resolves its csv and image paths against the executable's
        /// folder.
        /// </summary>
        private static string path = Application.StartupPath;
        private Panel Panel;
        /// <summary>
        /// Starts as a detached PictureBox, so the first click can reset it without a null check.
        /// </summary>
        public PictureBox RecordPictureBox;
        /// <summary>
        /// Static list of tiles shared by all instances; each load method clears it first, so it
        /// holds only the tiles of the most recently opened dialog.
        /// </summary>
        private static ArrayList DPictureBox = new ArrayList();
        /// <summary>
        /// 0 to 3 select grow, shrink, move or animation; copied to the main form on OK.
        /// </summary>
        private int MoveIndex;
        /// <summary>
        /// Path of the last clicked tile, and empty means nothing has been chosen; being static, it
        /// survives closing the dialog, so an OK without a new click reuses an earlier choice.
        /// </summary>
        private static string MovePassName = "";
        private Panel TitleBar;
        // 参照エラーを表示済みか
        private bool RefErrorShown;

        /// <summary>
        /// Indexes 0 to 2 share the same CSV list and differ only in the label and in the icon used
        /// on OK; any other index leaves the grid empty and the label at its default.
        /// </summary>
        public move(int index, main mf)
        {
            this.InitializeComponent();
            this.mainform = mf;
            this.MoveIndex = index;
            this.RecordPictureBox = new PictureBox();
            this.Panel.AutoScroll = true;
            switch (index)
            {
                case 0:
                    this.Pattern.Text = "パターン:「増える」";
                    this.moveReadCsv(path + @"\csv\config_move.csv");
                    return;

                case 1:
                    this.Pattern.Text = "パターン:「減る」";
                    this.moveReadCsv(path + @"\csv\config_move.csv");
                    return;

                case 2:
                    this.Pattern.Text = "パターン:「移動」";
                    this.moveReadCsv(path + @"\csv\config_move.csv");
                    return;

                case 3:
                    this.Pattern.Text = "パターン:「アニメーション」";
                    this.AnimationRead();
                    return;
            }
        }

        private void AnimationRead()
        {
            // Only files named exactly 000.gif match, in any subfolder, so each animation folder
            // gives one tile showing its first frame.
            string[] files = Directory.GetFiles(path + @"\image\Animation", "000.gif", SearchOption.AllDirectories);
            // 前に開いた画面のタイルを残さない
            DPictureBox.RemoveRange(0, DPictureBox.Count);
            for (int i = 0; i < files.Length; i++)
            {
                // Four tiles per row, with i/4 as the row and i%4 as the column; for example, i=6
                // gives row 1, column 2.
                this.PictureBoxAdd(files[i], i / 4, i % 4);
            }
        }

        private void CancellButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.TitleBar = new Panel();
            this.Pattern = new Label();
            this.Choice = new Label();
            this.Panel = new Panel();
            this.OKButton = new Button();
            this.CancellButton = new Button();
            this.TitleBar.SuspendLayout();
            base.SuspendLayout();
            this.TitleBar.BorderStyle = BorderStyle.FixedSingle;
            this.TitleBar.Controls.Add(this.Pattern);
            this.TitleBar.Controls.Add(this.Choice);
            this.TitleBar.Location = new Point(12, 12);
            this.TitleBar.Name = "TitleBar";
            this.TitleBar.Size = new Size(635, 40);
            this.TitleBar.TabIndex = 0;
            this.Pattern.BorderStyle = BorderStyle.FixedSingle;
            this.Pattern.Font = new Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.Pattern.Location = new Point(260, 6);
            this.Pattern.Name = "Pattern";
            this.Pattern.Size = new Size(310, 26);
            this.Pattern.TabIndex = 0;
            this.Pattern.Text = "パターン:";
            this.Choice.BorderStyle = BorderStyle.FixedSingle;
            this.Choice.Font = new Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.Choice.Location = new Point(6, 6);
            this.Choice.Name = "Choice";
            this.Choice.Size = new Size(200, 26);
            this.Choice.TabIndex = 0;
            this.Choice.Text = "動きの選択";
            this.Panel.BorderStyle = BorderStyle.FixedSingle;
            this.Panel.Location = new Point(12, 51);
            this.Panel.Name = "Panel";
            this.Panel.Size = new Size(635, 338);
            this.Panel.TabIndex = 1;
            this.OKButton.Location = new Point(461, 395);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new Size(90, 30);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "決定";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new EventHandler(this.OKButton_Click);
            this.CancellButton.Location = new Point(557, 395);
            this.CancellButton.Name = "CancellButton";
            this.CancellButton.Size = new Size(90, 30);
            this.CancellButton.TabIndex = 2;
            this.CancellButton.Text = "取消";
            this.CancellButton.UseVisualStyleBackColor = true;
            this.CancellButton.Click += new EventHandler(this.CancellButton_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(659, 437);
            base.Controls.Add(this.CancellButton);
            base.Controls.Add(this.OKButton);
            base.Controls.Add(this.Panel);
            base.Controls.Add(this.TitleBar);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "move";
            this.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "Move";
            this.TitleBar.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the position of sender in array, compared by Equals, or -1 when it is absent.
        /// </summary>
        private int IndexSender(object sender, ArrayList array)
        {
            int index = -1;
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i].Equals(sender))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private void moveReadCsv(string fp)
        {
            if (DPictureBox.Count != 0)
            {
                DPictureBox.RemoveRange(0, DPictureBox.Count);
            }
            try
            {
                // A missing CSV is created empty, so later opens find it and show an empty grid.
                if (File.Exists(fp))
                {
                    StreamReader reader = new StreamReader(fp, Encoding.GetEncoding("SHIFT-JIS"));
                    string str = reader.ReadLine();
                    int i = 0;
                    while (str != null)
                    {
                        // Each line is a file name relative to image\move; a blank line still
                        // makes a tile, but its path is the folder itself, so painting takes the
                        // error branch.
                        this.PictureBoxAdd(path + @"\image\move\" + str, i / 4, i % 4);
                        str = reader.ReadLine();
                        i++;
                    }
                    reader.Close();
                }
                else
                {
                    FileStream stream = File.Create(fp);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            catch (IOException)
            {
                MessageBox.Show("参照エラーが発生しました。\n他のファイルを終了してから実行しなおしてください。");
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // With no selection, OK just closes, as Cancel does.
            if (MovePassName != "")
            {
                // The main form's controls are found by name, and their Text properties carry the
                // chosen image path and pattern icon path.
                PictureBox selectImage = (PictureBox) this.mainform.Controls["MoveSelectImage"];
                selectImage.Text = MovePassName;
                PictureBox setImage = (PictureBox) this.mainform.Controls["MoveSetImage"];
                switch (this.MoveIndex)
                {
                    case 0:
                        setImage.Text = path + @"\image\system\hueru2.png";
                        break;

                    case 1:
                        setImage.Text = path + @"\image\system\heru2.png";
                        break;

                    case 2:
                        setImage.Text = path + @"\image\system\idou4.png";
                        break;

                    case 3:
                        setImage.Text = path + @"\image\system\anime.png";
                        break;
                }
                this.mainform.MoveIndex = this.MoveIndex;
                this.mainform.Refresh();
            }
            base.Close();
        }

        private void PictureBox_Click(object sender, EventArgs e)
        {
            PictureBox box = (PictureBox) sender;
            this.IndexSender(sender, DPictureBox);
            // Text doubles as the selection flag that PictureBox_Paint reads; invalidating both
            // the old and the new tile moves the highlight.
            box.Text = "true";
            this.RecordPictureBox.Text = "false";
            this.RecordPictureBox.Invalidate();
            this.RecordPictureBox = box;
            box.Invalidate();
            MovePassName = box.Name;
        }

        private void PictureBox_Paint(object sender, PaintEventArgs e)
        {
            PictureBox box = (PictureBox) sender;
            try
            {
                if (File.Exists(box.Name))
                {
                    // The image is reloaded from disk on every paint and disposed afterwards, so
                    // the file is not held open between paints.
                    FileStream stream = new FileStream(box.Name, FileMode.Open, FileAccess.Read);
                    Bitmap image = (Bitmap) Bitmap.FromStream(stream);
                    e.Graphics.DrawImage(image, box.ClientRectangle);
                    if (box.Text == "true")
                    {
                        // Alpha 20 out of 255 gives a faint blue tint over the selected tile.
                        Brush brush = new SolidBrush(Color.FromArgb(20, Color.Blue));
                        e.Graphics.FillRectangle(brush, box.ClientRectangle);
                        brush.Dispose();
                    }
                    image.Dispose();
                    stream.Dispose();
                }
                else
                {
                    // Missing files and unreadable ones share the same error call, which gets this
                    // dialog's flag by reference.
                    main.RefErrorShow(ref this.RefErrorShown);
                }
            }
            catch (IOException)
            {
                main.RefErrorShow(ref this.RefErrorShown);
            }
            catch (ArgumentException)
            {
                // 画像でないファイル
                main.RefErrorShow(ref this.RefErrorShown);
            }
        }

        private void PictureBoxAdd(string file, int y, int x)
        {
            PictureBox item = new PictureBox();
            // Columns step by 152 px (12 px gap) and rows by 164 px (24 px gap).
            // AutoScrollPosition.Y is zero or negative when scrolled, so adding it places tiles in
            // content coordinates. For example, x=1 and y=1 unscrolled give (164, 176).
            item.Location = new Point(12 + (152 * x), (12 + (164 * y)) + this.Panel.AutoScrollPosition.Y);
            // The full file path is stored in Name, where PictureBox_Paint and PictureBox_Click
            // read it.
            item.Name = file;
            item.Size = new Size(140, 140);
            item.TabStop = false;
            item.Paint += new PaintEventHandler(this.PictureBox_Paint);
            item.Click += new EventHandler(this.PictureBox_Click);
            // No Image is assigned; all drawing happens in the Paint handler.
            item.Image = null;
            this.Panel.Controls.Add(item);
            item.BorderStyle = BorderStyle.FixedSingle;
            DPictureBox.Add(item);
        }
    }
}
