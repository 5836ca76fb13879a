/*
 * Shows a square countdown window that redraws the chosen image once a second. When the set number
 * of seconds has passed, it plays the end sound and closes. Each timer tick advances TimeCount and
 * repaints at once. The paint handler turns the share TimeCount/TimeMax into a size and position,
 * or, for mode 3, into an animation frame from the list the constructor builds. A missing or
 * unreadable image is passed to main.RefErrorShow together with this window's own flag.
 */
namespace ObveVo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Media;
    using System.Windows.Forms;

    /// <summary>
    /// カウントダウン画面
    /// 経過時間に合わせて画像を増やす・減らす・移動・アニメーションし、終了時にSEを鳴らす
    /// </summary>
    public class aid : Form
    {
        private IContainer components;
        private Timer CountTimer;
        //0:増える 1:減る 2:移動 3:アニメーション
        private int MoveIndex;
        private string ImageName;
        private string SeName;
        //全体の秒数と経過秒数
        private int TimeMax;
        private int TimeCount = 0;
        private int AidSize;
        //アニメーションのコマ(名前順)
        private string[] Frames;
        // 参照エラーを表示済みか
        private bool RefErrorShown;

        /// <summary>
        /// The timer starts here, so the count runs from construction rather than from when the
        /// window is shown. The first tick comes about a second later.
        /// </summary>
        public aid(int index, string image, string se, string color, int time, int size)
        {
            this.InitializeComponent();
            this.MoveIndex = index;
            this.ImageName = image;
            this.SeName = se;
            this.TimeMax = time;
            this.AidSize = size;
            this.BackColor = ColorTranslator.FromHtml(color);
            this.ClientSize = new Size(size, size);
            if (index == 3)
            {
                // コマは000.gifと同じフォルダのgif。Monoは名前順に返さないので並べ替える
                this.Frames = Directory.GetFiles(Path.GetDirectoryName(image), "*.gif");
                Array.Sort(this.Frames, StringComparer.Ordinal);
            }
            this.CountTimer.Start();
        }

        /// <summary>
        /// Disposing components also disposes CountTimer, because the timer was created inside that
        /// container.
        /// </summary>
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
            this.components = new Container();
            this.CountTimer = new Timer(this.components);
            base.SuspendLayout();
            this.CountTimer.Interval = 1000;
            this.CountTimer.Tick += new EventHandler(this.CountTimer_Tick);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "aid";
            this.ShowIcon = false;
            this.Text = "すそのエイド";
            this.DoubleBuffered = true;
            base.FormClosing += new FormClosingEventHandler(this.aid_FormClosing);
            base.Paint += new PaintEventHandler(this.aid_Paint);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// 1秒ごとに再描画し、時間になったらSEを鳴らして閉じる
        /// </summary>
        private void CountTimer_Tick(object sender, EventArgs e)
        {
            // Refresh paints synchronously, so the final state is drawn before the sound plays and
            // the window closes.
            this.TimeCount++;
            this.Refresh();
            if (this.TimeCount >= this.TimeMax)
            {
                this.CountTimer.Stop();
                if (File.Exists(this.SeName))
                {
                    SoundPlayer player = new SoundPlayer(this.SeName);
                    // PlaySync blocks until the sound ends, so Close runs only after it.
                    player.PlaySync();
                    player.Dispose();
                }
                base.Close();
            }
        }

        /// <summary>
        /// 途中で閉じられたらカウントダウンを終わる
        /// </summary>
        private void aid_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.CountTimer.Stop();
        }

        private void aid_Paint(object sender, PaintEventArgs e)
        {
            string file = this.ImageName;
            int side = this.AidSize;
            int x = 0;
            switch (this.MoveIndex)
            {
                case 0:
                    // Each product is taken before dividing, so integer rounding keeps the share.
                    // With AidSize 100, TimeMax 4 and TimeCount 1, case 0 gives side 25 at x 37,
                    // case 1 gives side 75 at x 12, and case 2 gives side 50 at x 12.
                    side = this.AidSize * this.TimeCount / this.TimeMax;
                    x = (this.AidSize - side) / 2;
                    break;

                case 1:
                    side = this.AidSize * (this.TimeMax - this.TimeCount) / this.TimeMax;
                    x = (this.AidSize - side) / 2;
                    break;

                case 2:
                    side = this.AidSize / 2;
                    x = (this.AidSize - side) * this.TimeCount / this.TimeMax;
                    break;

                case 3:
                    // Math.Min holds the last frame once TimeCount reaches TimeMax. With 4 frames
                    // and 1 of 4 seconds gone, Frames[1] is drawn at full size.
                    file = this.Frames[Math.Min(this.TimeCount * this.Frames.Length / this.TimeMax, this.Frames.Length - 1)];
                    break;
            }
            try
            {
                if (File.Exists(file))
                {
                    // The image and the stream are disposed after each draw, so the file is not
                    // kept open between ticks.
                    FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                    Bitmap image = (Bitmap) Bitmap.FromStream(stream);
                    e.Graphics.DrawImage(image, x, (this.AidSize - side) / 2, side, side);
                    image.Dispose();
                    stream.Dispose();
                }
                else
                {
                    // The flag is passed by reference, so the helper can keep this window's state
                    // across repaints.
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
    }
}
