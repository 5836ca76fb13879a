/*
 * Drives the launcher end to end through real WinForms controls. Each test opens a shown main
 * window, clicks its buttons and reads back control text and CSV contents. Dialogs opened by a
 * click are handled by handlers hooked on Application.Idle. KeepCsv restores the CSV files a test
 * rewrites, and parallel runs are turned off because all tests share these files and the
 * application's open forms.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ObveVo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LauncherTests
{
    static readonly Encoding Sjis = Encoding.GetEncoding("SHIFT-JIS");

    static string Csv(string name)
    {
        return Path.Combine(Application.StartupPath, "csv", name);
    }

    // 表示済みの launcher (PerformClick は表示後にしか効かない)
    static main Open()
    {
        main f = new main();
        f.Show();
        // DoEvents lets the messages from Show be handled before the first click.
        Application.DoEvents();
        return f;
    }

    static void Click(Form f, string button)
    {
        ((Button)f.Controls[button]).PerformClick();
    }

    // タイマーボタンを押し、表示された長さを返す
    static string Time(main f, string button)
    {
        Click(f, button);
        return f.Controls["Time"].Text;
    }

    // 保護メソッド (OnClick, OnKeyDown, イベントハンドラ) を呼ぶ
    static void Call(object target, string method, EventArgs e)
    {
        Type t = target.GetType();
        MethodInfo m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
        // OnClick and OnKeyDown take only the event args. Event handlers take sender and args, and
        // the target itself is passed as sender.
        if (m.GetParameters().Length == 1) m.Invoke(target, new object[] { e });
        else m.Invoke(target, new object[] { target, e });
    }

    // 次に表示されたフォーム T (text があればその題名のもの) に act を行う
    static void WhenShown<T>(Action<T> act, string text = null) where T : Form
    {
        EventHandler h = null;
        // The handler removes itself before calling act, so it fires for one form only. act may
        // then register further handlers or pump messages without triggering it again. Because it
        // is hooked before the click, a form opened modally is handled from inside its own message
        // loop.
        h = (s, e) =>
        {
            T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (text == null || x.Text == text));
            if (d != null) { Application.Idle -= h; act(d); }
        };
        Application.Idle += h;
    }

    // テストが書き換える CSV を元に戻す
    static void KeepCsv(Action test)
    {
        string[] names = { Csv("config_system.csv"), Csv("config_time.csv"), Csv("config_move.csv") };
        // All three files must exist beforehand. They are written back in finally, even when an
        // assert fails or the test deleted one.
        byte[][] saved = names.Select(File.ReadAllBytes).ToArray();
        try { test(); }
        finally { for (int i = 0; i < names.Length; i++) File.WriteAllBytes(names[i], saved[i]); }
    }

    static void ChooseMove(main f, string button, int tile, string close)
    {
        // tile is the index of a control inside the dialog's Panel, and close names the button
        // that ends the dialog.
        WhenShown<move>(d =>
        {
            Call(d.Controls["Panel"].Controls[tile], "OnClick", EventArgs.Empty);
            Click(d, close);
        });
        Click(f, button);
    }

    [Fact]
    public void StartUpKeepsHiddenMoveColumnHiddenAndOpensWithoutSettings()
    {
        KeepCsv(() =>
        {
            // The fields are color, screen size 0, corner 1, aid size 200, move buttons hidden (1)
            // and timer buttons shown (0).
            File.WriteAllText(Csv("config_system.csv"), "White,0,1,200,1,0", Sjis);
            using (main f = Open())
            {
                Assert.False(f.Controls["Move_set1"].Visible);
                Assert.True(f.Controls["Timer_set4"].Visible);
                Assert.Equal(0, f.Controls["Start"].Left);
            }
            // 初回起動で作られた空のシステム設定: スタートは設定を求める
            File.WriteAllText(Csv("config_system.csv"), "");
            // A preset and a move are chosen first; Start must then open a box titled 警告.
            bool warned = false;
            using (main f = Open())
            {
                Click(f, "Timer_set1");
                ChooseMove(f, "Move_set1", 0, "OKButton");
                WhenShown<Form>(box => { warned = true; box.Close(); }, "警告");
                Click(f, "Start");
                Assert.True(warned);
            }
            // 時間設定のファイルがない: ボタンは空の設定として描かれる
            File.Delete(Csv("config_time.csv"));
            using (main f = Open())
            {
                Assert.Equal("00:00:00", Time(f, "Timer_set1"));
            }
        });
    }

    [Fact]
    public void TimerPresetShowsItsLengthSkippingDisabledRow()
    {
        using (main f = Open())
        {
            // Each click shows that preset's seconds as hh:mm:ss in the Time control, so 2 seconds
            // reads 00:00:02.
            Assert.Equal("00:00:02", Time(f, "Timer_set1"));
            Assert.Equal("00:00:10", Time(f, "Timer_set2"));
            Assert.Equal("01:00:00", Time(f, "Timer_set4"));
        }
    }

    [Fact]
    public void MoveDialogTileAndOkSetLauncherCancelChangesNothing()
    {
        using (main f = Open())
        {
            int tiles = -1;
            WhenShown<move>(d => tiles = d.Controls["Panel"].Controls.Count);
            ChooseMove(f, "Move_set3", 0, "OKButton");
            // The dialog has one tile per line of config_move.csv.
            Assert.Equal(File.ReadAllLines(Csv("config_move.csv")).Length, tiles);
            Assert.Equal(2, f.MoveIndex);
            Assert.EndsWith("red.png", f.Controls["MoveSelectImage"].Text);
            Assert.EndsWith("idou4.png", f.Controls["MoveSetImage"].Text);

            // Cancelling after picking another tile leaves the launcher's choice unchanged.
            ChooseMove(f, "Move_set1", 1, "CancellButton");
            Assert.Equal(2, f.MoveIndex);
            Assert.EndsWith("red.png", f.Controls["MoveSelectImage"].Text);
        }
        // 一覧にない画像を選ぶ: 描き直しても参照エラーは画面ごとに一度
        KeepCsv(() =>
        {
            File.WriteAllText(Csv("config_move.csv"), "red.png\r\ngone.png\r\n");
            using (main f = Open())
            {
                // The expected count is 2. The dialog is redrawn twice yet reports only once, and
                // the launcher reports once after gone.png is picked.
                Assert.Equal(2, RefErrors(Application.StartupPath + "/image/move/gone.png", () =>
                {
                    // The dialog is shown without blocking, so the test can redraw and click it
                    // directly.
                    move d = new move(0, f);
                    d.Show();
                    for (int i = 0; i < 2; i++) { d.Refresh(); Application.DoEvents(); }
                    Call(d.Controls["Panel"].Controls[1], "OnClick", EventArgs.Empty);
                    Click(d, "OKButton");
                    f.Refresh();
                    Application.DoEvents();
                }));
            }
        });
    }

    // act の間に出た参照エラー (題名なしのメッセージ) を数えて閉じる。DoEvents 中は Idle が来ないので
    // タイマーで見て、閉じるのはタイマーの外で。出続けるなら画像を置いて止める (テストは数で落ちる)
    static int RefErrors(string missing, Action act)
    {
        var boxes = new System.Collections.Generic.HashSet<Form>();
        using (Timer closer = new Timer { Interval = 50 })
        {
            closer.Tick += (s, e) =>
            {
                // boxes.Add inside the filter counts each box once across ticks. ToArray takes the
                // list before any box closes.
                foreach (Form box in Application.OpenForms.OfType<Form>().Where(x => x.Visible && x.Text == "" && boxes.Add(x)).ToArray())
                {
                    if (boxes.Count > 4 && !File.Exists(missing)) File.Copy(Path.Combine(Path.GetDirectoryName(missing), "red.png"), missing);
                    box.BeginInvoke((Action)box.Close);
                }
            };
            closer.Start();
            // The image is deleted afterwards in every case, so a copy made to stop the boxes does
            // not remain.
            try { act(); }
            finally { File.Delete(missing); }
        }
        return boxes.Count;
    }

    [Fact]
    public void StartRunsAidToItsEndPlaysSoundAndShowsLauncherAgain()
    {
        // stubs/asound.conf の音声カードが書くファイル
        string raw = "/tmp/obvevo-sound.raw";
        // The file is deleted first, so any length it has afterwards comes from this run's end
        // sound.
        File.Delete(raw);
        using (main f = Open())
        {
            Click(f, "Timer_set1");
            ChooseMove(f, "Move_set1", 0, "OKButton");
            bool shown = false;
            WhenShown<aid>(a => shown = a.Location.X > 0);
            Click(f, "Start");
            Assert.True(shown);
            // After Start returns, the launcher is visible again and the stub sound card has
            // written data.
            Assert.True(f.Visible);
            Assert.True(new FileInfo(raw).Length > 0);
        }
    }

    [Fact]
    public void AidDrawsEachPatternForTheShareOfTimeGone()
    {
        string dir = Application.StartupPath + "/image/";
        // 4秒のうち1秒経過、一辺100
        int[] redThenWhite = { Color.Red.ToArgb(), Color.White.ToArgb() };
        // One tick of 4 seconds with side 100, sampled on row 50. Case 0 draws 25 px from x 37, so
        // x 50 is red and x 10 white. Case 1 draws 75 px from 12, so 15 is red and 5 white. Case 2
        // draws 50 px from 12, so 15 is red and 70 white.
        Assert.Equal(redThenWhite, Draw(0, dir + "move/red.png", 50, 10));
        Assert.Equal(redThenWhite, Draw(1, dir + "move/red.png", 15, 5));
        Assert.Equal(redThenWhite, Draw(2, dir + "move/red.png", 15, 70));
        // 4コマのうち2コマ目 (001.gif) を全面に
        int frame = new Bitmap(dir + "Animation/sample/001.gif").GetPixel(0, 0).ToArgb();
        // 1 * 4 / 4 selects Frames[1], drawn over the whole window, so both points match that
        // frame's corner pixel.
        Assert.Equal(new[] { frame, frame }, Draw(3, dir + "Animation/sample/000.gif", 50, 10));
    }

    static int[] Draw(int index, string image, int x1, int x2)
    {
        // A single tick leaves TimeCount at 1 of 4, below TimeMax, so the window stays open while
        // it is drawn.
        using (aid a = new aid(index, image, "", "White", 4, 100))
        using (Bitmap b = new Bitmap(100, 100))
        {
            Call(a, "CountTimer_Tick", EventArgs.Empty);
            a.DrawToBitmap(b, new Rectangle(0, 0, 100, 100));
            return new[] { x1, x2 }.Select(x => b.GetPixel(x, 50).ToArgb()).ToArray();
        }
    }

    [Fact]
    public void CtrlEConfigWritesBothFilesAndLauncherFollows()
    {
        KeepCsv(() =>
        {
            using (main f = Open())
            {
                WhenShown<config>(c =>
                {
                    ((DataGridView)c.Controls["TimeGrid"]).Rows[0].Cells[5].Value = "3";
                    ((CheckBox)c.Controls["MoveCheck"]).Checked = false;
                    Click(c, "OKButton");
                });
                Call(f, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.E));
                // Setting the minutes cell to 3 gives 0,3,2, and the launcher shows 00:03:02.
                // Unchecking MoveCheck writes flag 1.
                Assert.Equal("true,2秒,,alarm.wav,0,3,2", File.ReadAllLines(Csv("config_time.csv"), Sjis)[0]);
                Assert.Equal("White,0,1,200,1,0", File.ReadAllLines(Csv("config_system.csv"), Sjis)[0]);
                Assert.Equal("00:03:02", Time(f, "Timer_set1"));
                Assert.False(f.Controls["Move_set1"].Visible);
            }
            // 初回起動で作られた空のシステム設定: 空欄で開き、決定で書く
            File.WriteAllText(Csv("config_system.csv"), "");
            using (main f = Open())
            {
                WhenShown<config>(c =>
                {
                    c.Controls["ColorBox"].Text = "White";
                    Click(c, "OKButton");
                });
                // With the empty system file the dialog opens with blank fields, and 決定 writes a
                // full line starting with the typed color.
                Call(f, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.E));
                Assert.StartsWith("White,", File.ReadAllLines(Csv("config_system.csv"), Sjis)[0]);
            }
        });
    }

    [Fact]
    public void ConfigRefusesNonWholeMinutesAndCancelWritesNothing()
    {
        KeepCsv(() =>
        {
            byte[] time = File.ReadAllBytes(Csv("config_time.csv"));
            byte[] system = File.ReadAllBytes(Csv("config_system.csv"));
            bool warned = false;
            using (main f = Open())
            {
                WhenShown<config>(c =>
                {
                    ((DataGridView)c.Controls["TimeGrid"]).Rows[0].Cells[5].Value = "x";
                    ((CheckBox)c.Controls["MoveCheck"]).Checked = false;
                    // This is hooked before the click, because the warning box opens while
                    // OKButton_Click runs.
                    WhenShown<Form>(box => { warned = true; box.Close(); }, "警告");
                    Click(c, "OKButton");
                    Click(c, "CancellButton");
                });
                Call(f, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.E));
                Assert.True(warned);
                // The refused save followed by the cancel leaves both files unchanged byte for
                // byte and Move_set1 still visible.
                Assert.Equal(time, File.ReadAllBytes(Csv("config_time.csv")));
                Assert.Equal(system, File.ReadAllBytes(Csv("config_system.csv")));
                Assert.True(f.Controls["Move_set1"].Visible);
            }
        });
    }
}
