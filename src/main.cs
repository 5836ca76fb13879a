/*
 * A fixed-layout start screen for the aid form. It builds the Timer_set and Move_set button arrays
 * by reflection and wires shared click, paint and hover handlers to them. The two config CSV files
 * set the window size, which columns are shown and the timer presets. Picking a timer button sets
 * the duration (TimePlus) and sound (seName). Picking a move button opens the move dialog. Start
 * passes these values to a modal aid form placed in a screen corner and hides this form until it
 * closes. Paint handlers load each image from disk on every repaint.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace ObveVo
{
	/// <summary>
	/// Formクラスの概要説明です。
	/// </summary>
	public class main : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		//時間加算
		private int TimePlus;
		//setボタンのコントロール配列
		Button[] timerButtonArray;
		/// <summary>
		/// Move_set1 to Move_set4 in order, built the same way as timerButtonArray; mba, the paint
		/// handler and the click handler all share its indices.
		/// </summary>
		Button[] moveButtonArray;
		private System.Windows.Forms.Button Move_set1;
		private System.Windows.Forms.Button Move_set2;
		private System.Windows.Forms.Button Move_set3;
		private System.Windows.Forms.Button Move_set4;
		private System.Windows.Forms.Button Timer_set1;
		private System.Windows.Forms.Button Timer_set2;
		private System.Windows.Forms.Button Timer_set3;
		private System.Windows.Forms.Button Timer_set4;
		private System.Windows.Forms.Button Start;
		private System.Windows.Forms.Label Time;
		private System.Windows.Forms.PictureBox MoveSelectImage;
		private System.Windows.Forms.PictureBox MoveSetImage;
		

		/// <summary>
		/// The value 4 means no movement chosen; Start_Click refuses to start while it is still 4,
		/// and a setting of 0 to 3 is needed.
		/// </summary>
		public int MoveIndex = 4;
		//タイムセット後の終了SE名前格納
		private string seName = "";

		//実行時のディレクトリ取得(C:\XXX\XX\XXや、D:\XXXX等)
		string path = System.Windows.Forms.Application.StartupPath;

		//move_buttonに使用する画像を配列に入れる
		string[] mba = new string[4];
		//Timer_Setのコントロール配列
		ArrayList tsvList = new ArrayList();

		/// <summary>
		/// Fields of the first line of config_system.csv: [0] and [3] go to aid, [1] picks the
		/// window size, [2] the screen corner, [4] and [5] hide the move and timer columns (1
		/// hides, 0 shows). It stays null until a non-empty file is read.
		/// </summary>
		string[] SystemCSV;//SystemCSV配列宣言
		//参照エラーを表示済みか
		bool RefErrorShown = false;
		
		/// <summary>
		/// The order matters: the button arrays must exist before ReadCsvAll, because ReSize and
		/// main_Resize index into them.
		/// </summary>
		public main()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// With KeyPreview on, the form sees Ctrl+E even when a button has focus.
			KeyPreview = true;
			this.KeyDown += new KeyEventHandler(Config_KeyDown);


			// These PictureBoxes use Text only to hold an image path, which their Paint handlers
			// read back and draw; the text itself is never shown.
			MoveSelectImage.Text = path + "\\image\\system\\NotSetImage.png";
			MoveSetImage.Text = path + "\\image\\system\\NotSetImage.png";
			//TimerSet系のイベント登録 -----------------------------------------------
			timerButtonArray = (Button[])GetControlArrayByName(this, "Timer_set");
			
			//クリックイベント
			foreach(Button btn in timerButtonArray)
			{
				// All four timer buttons share one handler, and IndexSender tells them apart by
				// their position in the array.
				btn.Click += new System.EventHandler(this.Timer_Set_Click);
			}

			//描画イベント設定
			foreach(Button btn in this.timerButtonArray)
			{
				btn.Paint += new PaintEventHandler(this.Timer_Set_Paint);
			}
			// Hover is kept in each button's Text ("true" or "false"), and the Paint handlers read
			// it to draw a blue overlay.
			foreach(Button btn in this.timerButtonArray)
			{
				//カーソルが上に来た時のイベント
				btn.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
			}
			
			foreach(Button btn in this.timerButtonArray)
			{
				//カーソルがボタンから出た時のイベント
				btn.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
			}
			// --------------------------------------------------------
			//MoveSet系のイベント登録 -----------------------------------------------
			moveButtonArray = (Button[])GetControlArrayByName(this, "Move_set");
			
			//使用画像登録
			mba[0] = path + "\\image\\system\\hueru2.png";
			// The index order must match Move_set1 to Move_set4, because Movement_Set_Paint draws
			// mba[index] for the button at that index.
			mba[1] = path + "\\image\\system\\heru2.png";
			mba[2] = path + "\\image\\system\\idou4.png";
			mba[3] = path + "\\image\\system\\anime.png";
		
			foreach(Button btn in this.moveButtonArray)
			{
				//クリックイベント
				btn.Click += new System.EventHandler(this.Movement_Set_Click);
			}
			foreach(Button btn in this.moveButtonArray)
			{
				//描画イベント
				btn.Paint += new PaintEventHandler(this.Movement_Set_Paint);
			}
			foreach(Button btn in this.moveButtonArray)
			{
				//カーソルが上に来た時のイベント
				btn.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
			}
			foreach(Button btn in this.moveButtonArray)
			{
				//カーソルがボタンから出た時のイベント
				btn.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
			}
			// --------------------------------------------------------
			ReadCsvAll();
		}

		/// <summary>
		/// 使用しているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(main));
			this.Move_set1 = new System.Windows.Forms.Button();
			this.Move_set2 = new System.Windows.Forms.Button();
			this.Move_set3 = new System.Windows.Forms.Button();
			this.Move_set4 = new System.Windows.Forms.Button();
			this.Timer_set1 = new System.Windows.Forms.Button();
			this.Timer_set2 = new System.Windows.Forms.Button();
			this.Timer_set3 = new System.Windows.Forms.Button();
			this.Timer_set4 = new System.Windows.Forms.Button();
			this.Start = new System.Windows.Forms.Button();
			this.Time = new System.Windows.Forms.Label();
			this.MoveSelectImage = new System.Windows.Forms.PictureBox();
			this.MoveSetImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.MoveSelectImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MoveSetImage)).BeginInit();
			this.SuspendLayout();
			// 
			// Move_set1
			// 
			this.Move_set1.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Move_set1.Location = new System.Drawing.Point(0, 0);
			this.Move_set1.Name = "Move_set1";
			this.Move_set1.Size = new System.Drawing.Size(140, 140);
			this.Move_set1.TabIndex = 0;
			this.Move_set1.Text = "Move_set1";
			this.Move_set1.UseVisualStyleBackColor = true;
			// 
			// Move_set2
			// 
			this.Move_set2.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Move_set2.Location = new System.Drawing.Point(0, 140);
			this.Move_set2.Name = "Move_set2";
			this.Move_set2.Size = new System.Drawing.Size(140, 140);
			this.Move_set2.TabIndex = 1;
			this.Move_set2.Text = "Move_set2";
			this.Move_set2.UseVisualStyleBackColor = true;
			// 
			// Move_set3
			// 
			this.Move_set3.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Move_set3.Location = new System.Drawing.Point(0, 280);
			this.Move_set3.Name = "Move_set3";
			this.Move_set3.Size = new System.Drawing.Size(140, 140);
			this.Move_set3.TabIndex = 2;
			this.Move_set3.Text = "Move_set3";
			this.Move_set3.UseVisualStyleBackColor = true;
			// 
			// Move_set4
			// 
			this.Move_set4.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Move_set4.Location = new System.Drawing.Point(0, 420);
			this.Move_set4.Name = "Move_set4";
			this.Move_set4.Size = new System.Drawing.Size(140, 140);
			this.Move_set4.TabIndex = 3;
			this.Move_set4.Text = "Move_set4";
			this.Move_set4.UseVisualStyleBackColor = true;
			// 
			// Timer_set1
			// 
			this.Timer_set1.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Timer_set1.Location = new System.Drawing.Point(868, 0);
			this.Timer_set1.Name = "Timer_set1";
			this.Timer_set1.Size = new System.Drawing.Size(140, 140);
			this.Timer_set1.TabIndex = 4;
			this.Timer_set1.Text = "Timer_set1";
			this.Timer_set1.UseVisualStyleBackColor = true;
			// 
			// Timer_set2
			// 
			this.Timer_set2.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Timer_set2.Location = new System.Drawing.Point(868, 140);
			this.Timer_set2.Name = "Timer_set2";
			this.Timer_set2.Size = new System.Drawing.Size(140, 140);
			this.Timer_set2.TabIndex = 5;
			this.Timer_set2.Text = "Timer_set2";
			this.Timer_set2.UseVisualStyleBackColor = true;
			// 
			// Timer_set3
			// 
			this.Timer_set3.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Timer_set3.Location = new System.Drawing.Point(868, 280);
			this.Timer_set3.Name = "Timer_set3";
			this.Timer_set3.Size = new System.Drawing.Size(140, 140);
			this.Timer_set3.TabIndex = 6;
			this.Timer_set3.Text = "Timer_set3";
			this.Timer_set3.UseVisualStyleBackColor = true;
			// 
			// Timer_set4
			// 
			this.Timer_set4.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Timer_set4.Location = new System.Drawing.Point(868, 420);
			this.Timer_set4.Name = "Timer_set4";
			this.Timer_set4.Size = new System.Drawing.Size(140, 140);
			this.Timer_set4.TabIndex = 7;
			this.Timer_set4.Text = "Timer_set4";
			this.Timer_set4.UseVisualStyleBackColor = true;
			// 
			// Start
			// 
			this.Start.Font = new System.Drawing.Font("ＭＳ ゴシック", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Start.Location = new System.Drawing.Point(140, 455);
			this.Start.Name = "Start";
			this.Start.Size = new System.Drawing.Size(728, 105);
			this.Start.TabIndex = 8;
			this.Start.Text = "スタート";
			this.Start.UseVisualStyleBackColor = true;
			this.Start.Click += new System.EventHandler(this.Start_Click);
			this.Start.Paint += new System.Windows.Forms.PaintEventHandler(this.Start_Paint);
			// 
			// Time
			// 
			this.Time.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.Time.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.Time.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Time.Font = new System.Drawing.Font("ＭＳ ゴシック", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Time.Location = new System.Drawing.Point(399, 400);
			this.Time.Name = "Time";
			this.Time.Size = new System.Drawing.Size(210, 40);
			this.Time.TabIndex = 0;
			this.Time.Text = "00:00:00";
			this.Time.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// MoveSelectImage
			// 
			this.MoveSelectImage.Location = new System.Drawing.Point(146, 12);
			this.MoveSelectImage.Name = "MoveSelectImage";
			this.MoveSelectImage.Size = new System.Drawing.Size(355, 355);
			this.MoveSelectImage.TabIndex = 9;
			this.MoveSelectImage.TabStop = false;
			this.MoveSelectImage.Paint += new System.Windows.Forms.PaintEventHandler(this.MoveImageBox_Paint);
			// 
			// MoveSetImage
			// 
			this.MoveSetImage.Location = new System.Drawing.Point(509, 12);
			this.MoveSetImage.Name = "MoveSetImage";
			this.MoveSetImage.Size = new System.Drawing.Size(355, 355);
			this.MoveSetImage.TabIndex = 10;
			this.MoveSetImage.TabStop = false;
			this.MoveSetImage.Paint += new System.Windows.Forms.PaintEventHandler(this.MoveSetImage_Paint);
			// 
			// main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1008, 562);
			this.Controls.Add(this.MoveSetImage);
			this.Controls.Add(this.MoveSelectImage);
			this.Controls.Add(this.Time);
			this.Controls.Add(this.Start);
			this.Controls.Add(this.Timer_set4);
			this.Controls.Add(this.Timer_set3);
			this.Controls.Add(this.Timer_set2);
			this.Controls.Add(this.Timer_set1);
			this.Controls.Add(this.Move_set4);
			this.Controls.Add(this.Move_set3);
			this.Controls.Add(this.Move_set2);
			this.Controls.Add(this.Move_set1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "main";
			this.Text = "すそのエイド";
			this.Resize += new System.EventHandler(this.main_Resize);
			((System.ComponentModel.ISupportInitialize)(this.MoveSelectImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MoveSetImage)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// WinForms needs the STA thread set by the attribute above; Run blocks until this form
			// closes.
			Application.Run(new main());
		}

		/// <summary>
        /// Ctrl+Eを押すと呼び
		/// 設定のConfig画面を開く
		/// </summary>
		private void Config_KeyDown(object sender, KeyEventArgs e)
		{
			// The check needs both E and the Control modifier; E on its own does nothing here.
			if (e.KeyCode == Keys.E && e.Control)
			{
				// The config dialog gets this form so it can act on it; it is modal, and it is
				// disposed once it closes.
				config c = new config(this);
				c.ShowDialog(this);
				c.Dispose();
			}
		}
		/// <summary>
		/// 設定した値を使ってスタート
		/// </summary>
		private void Start_Click(object sender, System.EventArgs e)
		{	
			int height,width;
			aid a;
			// MoveIndex starts at 4, and 4 means no movement has been chosen. A TimePlus of 0
			// means no duration has been picked. A null SystemCSV means config_system.csv is
			// missing or empty, so it must be set with Ctrl+E first.
			if (TimePlus != 0 && MoveIndex != 4 && SystemCSV != null)
			{
				// The working area leaves out the taskbar, so a form placed in a bottom corner
				// sits right above it.
				height = Screen.GetWorkingArea(this).Height;
				width = Screen.GetWorkingArea(this).Width;
				// This form stays hidden while the modal aid form runs and is shown again at the
				// next line after ShowDialog returns.
				this.Hide();
				// Both SystemCSV[3] and SystemCSV[2] below must parse as integers, or Int32.Parse
				// throws here.
				a = new aid(MoveIndex, MoveSelectImage.Text, seName, SystemCSV[0], TimePlus, Int32.Parse(SystemCSV[3]));
				a.StartPosition = FormStartPosition.Manual;
				// The values 0 to 3 pick a corner, for example 1 with a 1920x1040 working area and
				// a 300x200 form gives (1620, 840). Any other value leaves the Manual location
				// unset.
				switch(Int32.Parse(SystemCSV[2]))
				{
				//左下
					case 0:
						a.Location = new System.Drawing.Point(0,height - a.Size.Height);
						break;
				//右下
					case 1:
						a.Location = new System.Drawing.Point(width - a.Size.Width,height - a.Size.Height);
						break;
				//左上
					case 2:
						a.Location = new System.Drawing.Point(0,0);
						break;
				//右上
					case 3:
						a.Location = new System.Drawing.Point(width - a.Size.Width,0);
						break;
				}
				
				a.ShowDialog(this);
				this.Show();
				a.Dispose();
			}
			else
			{
				// This one warning also covers a missing config_system.csv, although the text only
				// mentions time and movement.
				MessageBox.Show("時間または、動きが設定されいません。\n設定後スタートして下さい。","警告");
			}
		}
		/// <summary>
		/// start ボタン表示
		/// ボタン押下でstart
		/// </summary>
		private void Start_Paint(object sender, PaintEventArgs e)
		{
			string stImage = path + "\\image\\system\\Start.gif";
			try
			{
				if (stImage != "")
				{
					if (File.Exists(stImage))
					{
						Button b = (Button)sender;
						// The image is read through a FileStream that is disposed right after
						// drawing, so the file is not kept open between repaints.
						FileStream fs = new FileStream(stImage, FileMode.Open, FileAccess.Read);
						Bitmap startImageBMP = (Bitmap)Bitmap.FromStream(fs);
						e.Graphics.DrawImage(startImageBMP, b.ClientRectangle);
						startImageBMP.Dispose();
						fs.Dispose();
					}
					else
					{
						// RefErrorShow only shows the message the first time, so a missing file
						// doesn't pop a box on every repaint.
						RefErrorShow(ref RefErrorShown);
					}
				}
			}
			catch(IOException)
			{
				RefErrorShow(ref RefErrorShown);
			}
			finally
			{}
		}
		/// <summary>
		/// MoveImgesに画像選択時の画像を表示
		/// </summary>
		private void MoveImageBox_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				PictureBox b = (PictureBox)sender;
				// b.Text holds the path set in the constructor, which defaults to NotSetImage.png.
				if (File.Exists(b.Text))
				{
					FileStream fs = new FileStream(b.Text, FileMode.Open, FileAccess.Read);
					Bitmap moveImageBMP = (Bitmap)Bitmap.FromStream(fs);
					e.Graphics.DrawImage(moveImageBMP, b.ClientRectangle);
					moveImageBMP.Dispose();
					fs.Dispose();
				}
				else
				{
					RefErrorShow(ref RefErrorShown);
				}
			}
			catch(IOException)
			{
				RefErrorShow(ref RefErrorShown);
			}
			catch(ArgumentException)
			{
				//画像でないファイル
				RefErrorShow(ref RefErrorShown);
			}
			finally
			{}
		}
		/// <summary>
		/// MoveImgesにセットした動を表示
		/// </summary>
		private void MoveSetImage_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				PictureBox b = (PictureBox)sender;
				// Unlike MoveImageBox_Paint, this handler does not catch ArgumentException, so a
				// file that isn't an image is not handled here.
				if (File.Exists(b.Text))
				{
					FileStream fs = new FileStream(b.Text, FileMode.Open, FileAccess.Read);
					Bitmap moveImageBMP = (Bitmap)Bitmap.FromStream(fs);
					e.Graphics.DrawImage(moveImageBMP, b.ClientRectangle);
					moveImageBMP.Dispose();
					fs.Dispose();
				}
				else
				{
					
					RefErrorShow(ref RefErrorShown);
				}
			}
			catch(IOException)
			{
				RefErrorShow(ref RefErrorShown);
			}
			finally
			{}
		}

		/// <summary>
		/// 今回はSetボタン、moveボタン共通
		/// setボタンの上にカーソルが言った時ハイライトを有効に
		/// </summary>
		private void Button_MouseEnter(object sender, System.EventArgs e)
		{
			Button bb = (Button)sender;
			// Invalidate makes the Paint handler run again, so the hover overlay follows the new
			// flag.
			bb.Text = "true";
			bb.Invalidate();
		}
		/// <summary>
		/// 今回はSetボタン、moveボタン共通
		/// setボタンから出た時ハイライトを無効に
		/// </summary>
		private void Button_MouseLeave(object sender, System.EventArgs e)
		{
			Button bb = (Button)sender;
			bb.Text = "false";
			bb.Invalidate(); 	
		}

		/// <summary>
		/// ユーザによりリサイズされた時ボタンの再配置
		/// Fomeサイズ、ボタンサイズの変更による再配置
		/// </summary>
		private void main_Resize(object sender, EventArgs e)
		{
			int size;//ボタンとFormの横幅
			//ReadCsvAll前(InitializeComponent中のスケーリング)は何もしない
			if (SystemCSV == null) return;
			// The button side is a quarter of the client height, for example a height of 562 gives
			// 140. Start then sits at y 420+35=455 with height 105, which matches the designer
			// layout.
			size = ClientSize.Height/4;
			//move,timerの表示、非表示位置で分岐
			if (Int32.Parse(SystemCSV[4]) == 0 && Int32.Parse(SystemCSV[5]) == 0)
			{
				//startボタンのReSize
				Start.SetBounds(size,size*3 + size/4,ClientSize.Width - size*2,size- size/4,BoundsSpecified.All);
				// This centres Time over Start and lifts it by size/6 above row 3, for example
				// 420-23=397 when size is 140. The + size offset covers the visible move column.
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2 + size,size*3 - size/6 ,0,0,BoundsSpecified.Location);
			}
			else if (Int32.Parse(SystemCSV[4]) == 1 &&Int32.Parse(SystemCSV[5]) == 1)
			{
				Start.SetBounds(0,size*3 + size/4,ClientSize.Width,size- size/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2,size*3 - size/6 ,0,0,BoundsSpecified.Location);
			}
			else if (Int32.Parse(SystemCSV[4]) == 1 && Int32.Parse(SystemCSV[5]) == 0)
			{
				Start.SetBounds(0,size*3 + size/4,ClientSize.Width - size,size- size/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2,size*3 - size/6 ,0,0,BoundsSpecified.Location);
				
			}	
			else if (Int32.Parse(SystemCSV[4]) == 0 && Int32.Parse(SystemCSV[5]) == 1)
			{
				Start.SetBounds(size,size*3 + size/4,ClientSize.Width - size,size- size/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2 + size,size*3 - size/6 ,0,0,BoundsSpecified.Location);
			}	

			//moveActionボタンのReSize
			switch (Int32.Parse(SystemCSV[4]))
			{
				//表示時
				case 0:
					// Only visible columns are laid out again; a hidden column (value 1) is left
					// as it is.
					for(int i=0;i<4;i++)
					{
						moveButtonArray[i].SetBounds(0,size*i,size,size, BoundsSpecified.All);
					}
					break;
			}

			//timerボタンのReSize
			switch (Int32.Parse(SystemCSV[5]))
			{
				//表示時
				case 0:
					for(int i=0;i<4;i++)
					{
						// The timer column is kept against the right edge, so its x follows
						// ClientSize.Width.
						timerButtonArray[i].SetBounds(ClientSize.Width - size,size*i,size,size, BoundsSpecified.All);
					}
					break;
			}
		}
		//--------------------------------------------------------------Fomeのリサイズ
		private void ReSize(string[] formCSV)
		{
			int nsize;//ボタンとFormの横幅
			int imageSide;
			int imageTop;
 
			//Formのサイズ変更
			switch(Int32.Parse(formCSV[1]))
			{
				// Presets 0 to 2 are fixed outer sizes. Setting Size raises Resize, so main_Resize
				// runs, which is why SystemCSV is assigned before this call.
				case 0:
					this.Size = new Size(1024,600);
					this.WindowState = FormWindowState.Normal;
					break;
				case 1:
					this.Size = new Size(1024,768);
					this.WindowState = FormWindowState.Normal;
					break;
				case 2:
					this.Size = new Size(1280,800);
					this.WindowState = FormWindowState.Normal;
					break;
				case 3:
					// Preset 3 takes the screen size and maximises the window.
					this.Size = new Size(Screen.GetBounds(this).Width,Screen.GetBounds(this).Height);
					this.WindowState = FormWindowState.Maximized;
					break;
			}

			//読み込んだ自信に合わせて位置調整
			StartPosition = FormStartPosition.Manual;

			//ボタンサイズをFormサイズの1/4に調整
			nsize = ClientSize.Height/4;

			// nsize is taken after the preset size is applied. Each hidden column then takes nsize
			// off the outer width, for example 1024 minus 2x140 when both are hidden.
			switch(Int32.Parse(formCSV[4]))
			{
				//表示時
				case 0:
					for(int i=0;i<4;i++)
					{
						moveButtonArray[i].Visible = true;//表示
					}
					//Movesetボタンの追加縮小はなし
					break;
				//非表示時
				case 1:
					for(int i=0;i<4;i++)
					{
						moveButtonArray[i].Visible = false;//非表示
					}
					//Movesetボタンの追加縮小あり
					Size = new Size(this.Size.Width - nsize,this.Size.Height);//横ー100
					break;
			}

			switch(Int32.Parse(formCSV[5]))
			{
				//表示時
				case 0:
					for(int i=0;i<4;i++)
					{
						timerButtonArray[i].Visible = true;//表示
					}
					// Movesetボタンの追加縮小はなし
					break;
				//非表示時
				case 1:
					for(int i=0;i<4;i++)
					{
						timerButtonArray[i].Visible = false;//非表示
					}
					//Movesetボタンの追加縮小あり
					Size = new Size(this.Size.Width - nsize,this.Size.Height);//横ー100
					break;
			}
			//Startボタンの再配置
			if (Int32.Parse(formCSV[4]) == 0 && Int32.Parse(formCSV[5]) == 0)
			{
				//startボタンのReSize
				Start.SetBounds(nsize,nsize*3 + nsize/4,ClientSize.Width - nsize*2,nsize- nsize/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2 + nsize,nsize*3 - nsize/6 ,0,0,BoundsSpecified.Location);
				// Two square images share the width left after both columns and 24 px of gaps, for
				// example (1024-280-24)/2=360.
				imageSide = (this.Size.Width - nsize * 2 -24)/2;

				// This centres the images vertically in the space above the Time label.
				imageTop = (Time.Location.Y - imageSide)/2;
				MoveSelectImage.SetBounds(nsize + 6,imageTop,imageSide,imageSide,BoundsSpecified.All);
				MoveSetImage.SetBounds(nsize + imageSide+12,imageTop,imageSide,imageSide,BoundsSpecified.All);
			}
			if (Int32.Parse(formCSV[4]) == 1 && Int32.Parse(formCSV[5]) == 1)
			{
				Start.SetBounds(0,nsize*3 + nsize/4,ClientSize.Width,nsize- nsize/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2,nsize*3 - nsize/6 ,0,0,BoundsSpecified.Location);
				imageSide = (this.Size.Width - 24) / 2;
				imageTop = (Time.Location.Y - imageSide)/2;
				MoveSelectImage.SetBounds(6,imageTop,imageSide,imageSide,BoundsSpecified.All);
				MoveSetImage.SetBounds(imageSide + 12,imageTop,imageSide,imageSide,BoundsSpecified.All);
			}
			if (Int32.Parse(formCSV[4]) == 1 && Int32.Parse(formCSV[5]) == 0)
			{
				Start.SetBounds(0,nsize*3 + nsize/4,ClientSize.Width - nsize,nsize- nsize/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2,nsize*3 - nsize/6 ,0,0,BoundsSpecified.Location);
				imageSide = (this.Size.Width - nsize - 24)/2;
				imageTop = (Time.Location.Y - imageSide)/2;
				MoveSelectImage.SetBounds(6,imageTop,imageSide,imageSide,BoundsSpecified.All);
				MoveSetImage.SetBounds(imageSide + 12,imageTop,imageSide,imageSide,BoundsSpecified.All);
			}
			if (Int32.Parse(formCSV[4]) == 0 && Int32.Parse(formCSV[5]) == 1)
			{
				Start.SetBounds(nsize,nsize*3 + nsize/4,ClientSize.Width - nsize,nsize- nsize/4,BoundsSpecified.All);
				Time.SetBounds(Start.ClientSize.Width/2 - Time.ClientSize.Width/2 + nsize,nsize*3 - nsize/6 ,0,0,BoundsSpecified.Location);
				imageSide = (this.Size.Width - nsize - 24)/2;
				imageTop = (Time.Location.Y - imageSide)/2;
				MoveSelectImage.SetBounds(nsize + 6,imageTop,imageSide,imageSide,BoundsSpecified.All);
				MoveSetImage.SetBounds(nsize + imageSide+12,imageTop,imageSide,imageSide,BoundsSpecified.All);
			}		
		}
		
		//--------------------------------------------------------------Config.csvの読み込み

		public void ReadCsvAll()
		{
			// config_system.csv is read first, and its ReSize applies the window layout before the
			// timer presets are loaded.
			SystemReadCsv(path + "\\csv\\config_system.csv");//CSVファイル読み込み
			TimeSetReadCSV(path + "\\csv\\config_time.csv");
		}

		//--------------------------------------------------------------TimeSetイベント
		private void Timer_Set_Click(object sender, System.EventArgs e)
		{
			int ind;
			TimeSetValue tb;

			// This only works while tsvList has at least as many entries as there are timer
			// buttons, which TimeSetReadCSV ensures by padding it.
			ind = IndexSender(sender, timerButtonArray);
			tb = tsvList[ind] as TimeSetValue;
			TimePlus = tb.TimeSetTime;

			seName = path + "\\se\\" + tb.TimeSetSE;

			// TimePlus is a count of seconds, shown as HH:MM:SS one digit at a time, for example
			// 3725 gives 0,1 : 0,2 : 0,5, which is "01:02:05".
			Time.Text = (TimePlus/36000%10).ToString() +
				(TimePlus/3600%10).ToString() +":"+
				(TimePlus/600%6).ToString() +
				(TimePlus/60%10).ToString() + ":" +
				(TimePlus/10%6).ToString() +
				(TimePlus%10).ToString();
		}

		public void Timer_Set_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				// Paint can run before this button's entry exists only if TimeSetReadCSV failed;
				// normally the index is 0 to 3.
				int ind = IndexSender(sender, timerButtonArray);
				TimeSetValue tb;
				Button b = (Button)sender;

				tb = tsvList[ind] as TimeSetValue;
				if (tb.TimeSetCheck == true)
				{
					// A preset with no image name keeps "" (unless TimeSetValue sets something
					// else) and falls back to NotSetImage.png.
					if (""!=tb.TimeSetImage)
					{
						if (File.Exists(tb.TimeSetImage))
						{
							FileStream fs = new FileStream(tb.TimeSetImage, FileMode.Open, FileAccess.Read);
							Bitmap backGroundImageBMP = (Bitmap)Bitmap.FromStream(fs);
							e.Graphics.DrawImage(backGroundImageBMP, b.ClientRectangle);
							backGroundImageBMP.Dispose();
							fs.Dispose();
						}
						else
						{
							RefErrorShow(ref RefErrorShown);
						}
					}
					else
					{
						string backGroundImage = path + "\\image\\system\\NotSetImage.png";//設定
						if (File.Exists(backGroundImage))
						{
							FileStream fs = new FileStream(backGroundImage, FileMode.Open, FileAccess.Read);
							Bitmap backGroundImageBMP = (Bitmap)Bitmap.FromStream(fs);
							e.Graphics.DrawImage(backGroundImageBMP, b.ClientRectangle);
							backGroundImageBMP.Dispose();
							fs.Dispose();

						}
						else
						{
							RefErrorShow(ref RefErrorShown);
						}
					}
					// The label sits at the bottom centre over a light strip. The hotkey prefix
					// set to Show draws "&" as an underline, not as a literal character.
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Far;
					sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				
					Brush bgbrush = new SolidBrush(Color.FromArgb(210,Color.Wheat));
				
					// The strip is inset 2 px on each side and 22 px high, for example on a
					// 140x140 button it is at (2, 116) with size 136x22.
					Rectangle bgbcr = this.timerButtonArray[ind].ClientRectangle;
					bgbcr.Y = this.timerButtonArray[ind].ClientRectangle.Y + this.timerButtonArray[ind].ClientRectangle.Height - 24;
					bgbcr.X = this.timerButtonArray[ind].ClientRectangle.X + 2;
					bgbcr.Height = 22;
					bgbcr.Width = this.timerButtonArray[ind].ClientRectangle.Width - 4;
				
					e.Graphics.FillRectangle(bgbrush, bgbcr);
					bgbrush.Dispose();
				
					bgbrush = new SolidBrush(b.ForeColor);
					e.Graphics.DrawString(tb.TimeSetLabel, b.Font, bgbrush, b.ClientRectangle, sf);
					
					// The blue overlay has alpha 20 and is drawn last, so it tints both the image
					// and the label.
					if (b.Text == "true") 
					{
						bgbrush.Dispose();
						bgbrush = new SolidBrush(Color.FromArgb(20,Color.Blue));
						e.Graphics.FillRectangle(bgbrush, b.ClientRectangle);
						bgbrush.Dispose();
						
					}
					bgbrush.Dispose();
				}
				else
				{
					//NotImgファイルの描画
					FileStream fs = new FileStream(path + "\\image\\system\\NotSetTime.png", FileMode.Open, FileAccess.Read);
					// NotSetTime.png is opened without a File.Exists check, so if it is missing,
					// the FileNotFoundException (an IOException) goes to the catch below.
					Bitmap backGroundImageBMP = (Bitmap)Bitmap.FromStream(fs);
					e.Graphics.DrawImage(backGroundImageBMP, b.ClientRectangle);
					backGroundImageBMP.Dispose();
					fs.Dispose();
				}
			}
			catch(IOException)
			{
				RefErrorShow(ref RefErrorShown);
			}
			finally
			{}
		}
		//--------------------------------------------------------------MovementSelectイベントハンドラ
		private void Movement_Set_Click(object sender, System.EventArgs e)
		{
			//コントロール配列であるかどうか
			int index = IndexSender(sender, moveButtonArray);
			// The index (0 to 3) tells the move dialog which button opened it, and the dialog gets
			// this form as well.
			move m = new move(index,this);
			m.StartPosition = FormStartPosition.Manual;
			// The dialog opens at this form's top-left corner, not centred.
			m.Location = Location;
			m.ShowDialog(this);
			m.Dispose();
		}

		private void Movement_Set_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				Button b = (Button)sender;
				int index = IndexSender(sender, moveButtonArray);
				// mba[index] is a fixed path under image\system, set in the constructor.
				if (File.Exists(mba[index]))
				{
					FileStream fs = new FileStream(mba[index], FileMode.Open, FileAccess.Read);
					Bitmap bmMba= (Bitmap)Bitmap.FromStream(fs);
					e.Graphics.DrawImage(bmMba, b.ClientRectangle);
					bmMba.Dispose();
					fs.Dispose();
					if (b.Text == "true") 
					{
						Brush bgbrush = new SolidBrush(Color.FromArgb(20,Color.Blue));
						e.Graphics.FillRectangle(bgbrush, b.ClientRectangle);
						bgbrush.Dispose();
					}
				}
				else
				{
					RefErrorShow(ref RefErrorShown);
				}
			}
			catch(IOException)
			{
				RefErrorShow(ref RefErrorShown);
			}
			finally
			{
			}
		}

		//--------------------------------------------------------------動作関数ここから下---------------------------
		//設定したデータを格納する配列初期化
		void SystemReadCsv(string fp)
		{
			try
			{
				if (File.Exists(fp))
				{
					// The file is decoded as Shift-JIS, and only its first line is used.
					StreamReader sr = new StreamReader(fp, System.Text.Encoding.GetEncoding("SHIFT-JIS"));
					string line;
					line = sr.ReadLine();

					// SystemCSV is assigned before ReSize runs, because ReSize changes the form
					// size, which raises main_Resize, and that handler reads SystemCSV.
					//空のファイルは未設定として扱う(SystemCSVはnullのまま)
					if (line != null)
					{
						// Commas are the only separator, with no quote handling, so a comma inside
						// a value splits it in two.
						SystemCSV = line.Split(',');
					
						ReSize(SystemCSV);
					}
					sr.Close();
				}
				else
				{
					// A missing file is created empty, so the next launch reaches the empty-file
					// branch, and SystemCSV stays null either way.
					FileStream tsF;
					tsF = File.Create(fp);//ファイル新規作成
					if (tsF != null)
						tsF.Close();
				}
			}
			catch(IOException)
			{
				MessageBox.Show("参照エラーが発生しました。"+"\n"+"他のファイルを終了してから実行しなおしてください。");
			}
			finally
			{}
		}

		void TimeSetReadCSV(string fp)
		{
			try
			{
				if (File.Exists(fp))
				{
					StreamReader sr = new StreamReader(fp, System.Text.Encoding.GetEncoding("SHIFT-JIS"));
					string line ="";
					// The list is cleared first, so reading again replaces entries and doesn't add
					// to the old ones.
					tsvList.RemoveRange(0, tsvList.Count);
					line = sr.ReadLine();
					TimeSetValue tsv;
					int ct = 0;
					string[] strArry;
					while(line != null)
					{
						
						if (line != null)
						{
							strArry = line.Split(',');

							// Lines whose first field is false are skipped and take no slot. For
							// example, lines true, false, true fill entries 0 and 1, so Timer_set2
							// shows the third line.
							if (Boolean.Parse(strArry[0]) == true)
							{
								tsv = new TimeSetValue();
								tsv.TimeSetCheck = Boolean.Parse(strArry[0]);
								tsv.TimeSetLabel = strArry[1];
							
								if (strArry[2] != "")
								{
									// Image names are relative to image\time; an empty name leaves
									// the field unset.
									tsv.TimeSetImage = path + "\\image\\time\\" + strArry[2];
								}
								tsv.TimeSetSE = strArry[3];
								tsv.TimeSetH = (strArry[4]);
								tsv.TimeSetMin = (strArry[5]);
								tsv.TimeSetS = (strArry[6]);
								// Hours, minutes and seconds are stored as text, and TimeSetCal is
								// called after all three are set.
								tsv.TimeSetCal();
								tsvList.Add(tsv);
								ct ++ ;
							}
							line = sr.ReadLine();
						}
					}
					// The list is padded with empty presets up to five entries, so every timer
					// button has an entry to index.
					for (; ct <5 ;  ct++)
					{
						tsv = new TimeSetValue();
						tsvList.Add(tsv);
					}
					sr.Close();
				
				}
				else
				{
					FileStream tsF;
					tsF = File.Create(fp);//ファイル新規作成
				
					if (tsF != null)
						tsF.Close();
					//空のファイルと同じく、タイマーボタン分の空データを用意
					for (int ct = 0; ct <5 ;  ct++)
					{
						// A new file gets the same five empty entries as an empty one.
						tsvList.Add(new TimeSetValue());
					}
				}
			}
			catch(IOException)
			{
				MessageBox.Show("参照エラーが発生しました。"+"\n"+"他のファイルを終了してから実行しなおしてください。");
			}
			finally{}
		}
		//コントロール配列の作成
		private object GetControlArrayByName(Form frm, string name)
		{
			// Fields named name+1, name+2 and so on are collected until a number has no field, for
			// example "Timer_set" gives Timer_set1 to Timer_set4.
			ArrayList al = new ArrayList();
			object ctrl;
			int n = 1;
			while ((ctrl = FindControlByFieldName(frm, name + n.ToString()))
				!= null)
			{
				al.Add(ctrl);
				n++;
			}
			if (al.Count == 0) return null;
			// The array takes the runtime type of the first control, so the caller's cast to
			// Button[] works; with no match it returns null.
			return al.ToArray(al[0].GetType());
		}

		//名前、親からコントロールを取得
		private static object FindControlByFieldName(Form frm,
			string name)
		{

			Type t = frm.GetType();
			// DeclaredOnly limits the search to fields declared on the form's own class, not on
			// base classes.
			FieldInfo field = t.GetField(name, BindingFlags.NonPublic |
				BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.DeclaredOnly);
			if (field == null) return null;
			return field.GetValue(frm);
		}

		//参照エラーの表示(描画中に出すと閉じた後の再描画で出続けるため、画面ごとに一度だけ)
		//move、aidの描画からも呼ぶ
		public static void RefErrorShow(ref bool shown)
		{
			// The flag is passed by reference, so each caller keeps its own flag and sees it set
			// once the message has been shown.
			if (shown) return;
			shown = true;
			MessageBox.Show("参照エラーが発生しました。"+"\n"+"他のファイルを終了してから実行しなおしてください。");
		}

		//インデックス取得
		private int IndexSender(object sender, Button[] array)
		{
			// A sender that is not in the array gives -1.
			int index = -1;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Equals(sender))
				{
					index = i;
					break;
				}
			}
			return index;
		}
	}
}
