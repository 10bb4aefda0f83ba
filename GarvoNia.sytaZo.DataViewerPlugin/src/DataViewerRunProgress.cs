/*
 * Shows one recorded run as a row: a checkbox carrying the run tag, a custom-painted progress bar
 * of downloaded points against total points, and a Graph button, raising CheckChanged and
 * GraphButtonClicked for its host. The first instance creates one static threading timer, and
 * every instance joins a static list that the timer walks every 333 ms, calling CheckRun on each
 * row not yet complete. CheckRun marshals itself onto the UI thread with Invoke, then reads the
 * start time, tag and point counts from the chassis while holding a lock on it. A row counts as
 * complete only after two polls in a row find every point downloaded and the run no longer
 * recording. When the chassis reports a disconnect, the row unhooks, clears its chassis and
 * removes itself from its parent and from the polled list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using GarvoNia;
using GarvoNia.Common;
using GarvoNia.Chassis;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
	/// <summary>
	/// IDisposable is also implemented explicitly; that Dispose unhooks from the chassis before the
	/// normal control disposal runs.
	/// </summary>
	public class DataViewerRunProgress : System.Windows.Forms.UserControl, System.IDisposable
	{

		/// <summary>
		/// Raised whenever the checkbox toggles, with this row as sender.
		/// </summary>
		public event System.EventHandler CheckChanged;
		public event System.EventHandler GraphButtonClicked;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _btnGraph;
		private System.Windows.Forms.CheckBox _ckRun;
		private System.Windows.Forms.Panel _panelProgress;

		/// <summary>
		/// _timer allows us to check for download progress every 1/3 of a second and increment the progress bar as necessary.
		/// </summary>
		private static System.Threading.Timer _timer;

		/// <summary>
		/// All created run progress controls, checked by _timer on each tick.
		/// </summary>
		private static List<DataViewerRunProgress> _controls;

		/// <summary>
		/// Null for a row built with the parameterless constructor, or after a disconnect or the
		/// explicit Dispose; CheckRun does no work while it is null.
		/// </summary>
		private ChassissytaZo _chassis;

		/// <summary>
		/// Once true, CheckRunTick skips this row, so it is not polled again.
		/// </summary>
		private bool _complete = false;
		/// <summary>
		/// Set by the first poll that finds the download finished; a second such poll sets
		/// _complete. Any poll that finds work left clears it again.
		/// </summary>
		private bool _oncemore = false;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// A disposed row is no longer polled. It is removed without the lock, as rows are
			// added: the tick holds the lock while it invokes onto the UI thread, where rows go.
			if (disposing)
				_controls.Remove(this);
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._btnGraph = new System.Windows.Forms.Button();
			this._ckRun = new System.Windows.Forms.CheckBox();
			this._panelProgress = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// _btnGraph
			// 
			this._btnGraph.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._btnGraph.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._btnGraph.Location = new System.Drawing.Point(662, 0);
			this._btnGraph.Name = "_btnGraph";
			this._btnGraph.Size = new System.Drawing.Size(50, 22);
			this._btnGraph.TabIndex = 2;
			this._btnGraph.Text = "Graph";
			this._btnGraph.UseVisualStyleBackColor = true;
			this._btnGraph.Click += new System.EventHandler(this._btnGraph_Click);
			// 
			// _ckRun
			// 
			this._ckRun.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._ckRun.BackColor = System.Drawing.Color.Transparent;
			this._ckRun.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._ckRun.Location = new System.Drawing.Point(1, 0);
			this._ckRun.Name = "_ckRun";
			this._ckRun.Size = new System.Drawing.Size(195, 22);
			this._ckRun.TabIndex = 0;
			this._ckRun.Text = "WWWWWWWWWWWWWWWWWWWW";
			this._ckRun.UseVisualStyleBackColor = false;
			this._ckRun.CheckedChanged += new System.EventHandler(this._ckRun_CheckedChanged);
			// 
			// _panelProgress
			// 
			this._panelProgress.Location = new System.Drawing.Point(196, 1);
			this._panelProgress.Name = "_panelProgress";
			this._panelProgress.Size = new System.Drawing.Size(460, 20);
			this._panelProgress.TabIndex = 3;
			this._panelProgress.SizeChanged += new System.EventHandler(this._panelProgress_SizeChanged);
			// 
			// DataViewerRunProgress
			// 
			this.Controls.Add(this._panelProgress);
			this.Controls.Add(this._btnGraph);
			this.Controls.Add(this._ckRun);
			this.Name = "DataViewerRunProgress";
			this.Size = new System.Drawing.Size(715, 28);
			this.SizeChanged += new System.EventHandler(this.DataViewerRunProgress_SizeChanged);
			this.Paint += new PaintEventHandler(this.DataViewerRunProgress_Paint);
			this.ResumeLayout(false);
		}

		public bool Complete
		{
			get { return _complete; }
		}

		/// <summary>
		/// -1 means no run; CheckRun only invokes its UI-thread work when this is 0 or more.
		/// </summary>
		private int _runNumber = -1;
		private string _progressText = string.Empty;
		/// <summary>
		/// Creates a row with no chassis, which shows only the designer text and is never updated
		/// by polling.
		/// </summary>
		public DataViewerRunProgress() : this(null, -1) { }
		public DataViewerRunProgress(ChassissytaZo chassis, int runNumber)
		{
			_chassis = chassis;
			_runNumber = runNumber;

			// InitializeComponent must run first, because InitializeDrawingMembers sizes its
			// brushes from the progress panel's client rectangle.
			this.InitializeComponent();

			this.InitializeDrawingMembers();

			this._panelProgress.Paint += new PaintEventHandler(_panelProgress_Paint);

			if (_chassis != null && runNumber >= 0)
			{
				_chassis.ConnectionChanged += new ConnectionChangedEventHandler(_chassis_ConnectionChanged);

				// A start time of DateTime.MaxValue is treated as run data not yet retrieved; a
				// placeholder label stays until a poll finds a real start time.
				if (_chassis.RunStartTime(_runNumber) == DateTime.MaxValue)
				{
					this.CheckText = "Retrieving run data...";
				}
				else
				{
					// These assign the fields directly, bypassing the setters' range checks and
					// invalidation.
					this._minimum = 0;
					this._maximum = _chassis.RunNumTotalPoints(runNumber);
					this._value = _chassis.RunNumDownloadedPoints(runNumber);
					this._progressText = string.Format(Properties.Resources.RunLabelFormat, this._chassis.RunStartTime(_runNumber).ToString(Properties.Resources.RunLabelDateTimeFormat), this._value);
					this.CheckText = _chassis.RunTag(_runNumber);
				}
			}

			// Only the first instance creates the timer; a due time of 0 fires the first tick at
			// once, then every 333 ms.
			if (_timer == null)
			{
				_timer = new System.Threading.Timer(new System.Threading.TimerCallback(DataViewerRunProgress.CheckRunTick), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				_timer.Change(0, 333);
			}

			if (_controls == null)
			{
				_controls = new List<DataViewerRunProgress>();
			}
			// Every instance joins the list, including rows without a chassis.
			_controls.Add(this);
		}

		/// <summary>
		/// The filled width is proportional to Value over the range. Example: panel width 460,
		/// Value 230, Maximum 1000, Minimum 0 gives 460*230/1000 = 105.8, truncated to 105 pixels
		/// filled from the left, and the rest is drawn empty.
		/// </summary>
		private void _panelProgress_Paint(object sender, PaintEventArgs e)
		{
			int progressWidth = 0;
			// With Value 0 or an empty range the bar stays empty, which also avoids dividing by
			// zero.
			if (this.Value > 0 &&
				this.Maximum > this.Minimum)
			{
				Rectangle progressRect = this._panelProgress.ClientRectangle;
				progressWidth = (int)(((double)progressRect.Width * (double)this.Value) / ((double)this.Maximum - (double)this.Minimum));
			}

			Rectangle topRectFilled = new Rectangle(this._topThirdRect.Location, new Size(progressWidth, this._topThirdRect.Height));
			Rectangle topRectEmpty = new Rectangle(topRectFilled.Width, this._topThirdRect.Location.Y, this._topThirdRect.Width - topRectFilled.Width, this._topThirdRect.Height);

			Rectangle bottomRectFilled = new Rectangle(this._bottomRect.Location, new Size(progressWidth, this._bottomRect.Height));
			Rectangle bottomRectEmpty = new Rectangle(bottomRectFilled.Width, this._bottomRect.Location.Y, this._bottomRect.Width - bottomRectFilled.Width, this._bottomRect.Height);

			// The bottom band is filled first because it overlaps the top band by one pixel, so
			// the top band's colours win on that row.
			e.Graphics.FillRectangle(this._bottomBrushFilled, bottomRectFilled);
			e.Graphics.FillRectangle(this._bottomBrushEmpty, bottomRectEmpty);

			e.Graphics.FillRectangle(this._topBrushFilled, topRectFilled);
			e.Graphics.FillRectangle(this._topBrushEmpty, topRectEmpty);

			// The text and a one-pixel border are drawn over the bar last.
			TextRenderer.DrawText(e.Graphics, this._progressText, this.Font, this._panelProgress.DisplayRectangle, this.ForeColor, TextFormatFlags.VerticalCenter);

			e.Graphics.DrawRectangle(
				new Pen(System.Drawing.SystemColors.ControlDark),
				0,
				0,
				this._panelProgress.DisplayRectangle.Width - 1,
				this._panelProgress.DisplayRectangle.Height - 1);
		}

		/// <summary>
		/// Runs on a thread-pool thread. It stops the timer first so ticks cannot overlap while
		/// CheckRun blocks on the UI thread, and the finally block restarts it with a 333 ms delay
		/// even after an exception, which the empty catch swallows.
		/// </summary>
		private static void CheckRunTick(object stateInfo)
		{
			try
			{
				_timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

				if (_controls != null)
				{
					lock (_controls)
					{
						// Count is read again on each pass, so rows added or removed on the UI
						// thread between calls are handled by index.
						for(int i = 0; i < _controls.Count; i++)
						{
							if (_controls[i]._complete == false)
							{
								_controls[i].CheckRun();
							}
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				_timer.Change(333, 333);
			}
		}


		private delegate void CheckRunHandler();
		private CheckRunHandler _checkRunHandler;
		/// <summary>
		/// Off the UI thread, it checks its guards and calls itself synchronously on the UI thread
		/// through the cached delegate; on the UI thread, it reads the chassis and updates the row.
		/// </summary>
		public void CheckRun()
		{
			if (this.InvokeRequired)
			{
				if (this._checkRunHandler == null)
				{
					this._checkRunHandler = new CheckRunHandler(CheckRun);
				}

				// Invoke blocks the timer thread until the UI thread has finished this row's
				// update.
				if (this._complete == false &&
					this._checkRunHandler != null &&
					this._chassis != null &&
					this._chassis.Connected == true &&
					this._runNumber >= 0)
				{
					this.Invoke(this._checkRunHandler);
				}
			}
			else
			{
				try 
				{
					// Locking the chassis object serializes these reads with other code that locks
					// it; if _chassis is null here, lock throws ArgumentNullException and the
					// empty catch swallows it.
					lock (this._chassis)
					{
						if (this._chassis.RunStartTime(this._runNumber) != System.DateTime.MaxValue)
						{
							this.CheckText = this._chassis.RunTag(this._runNumber);
							// Maximum is set before Value, so the clamp below uses the new total
							// and the Value setter's range check does not throw when more points
							// are downloaded than reported in total.
							this.Maximum = this._chassis.RunNumTotalPoints(this._runNumber);
							this.Value = Math.Min(this._chassis.RunNumDownloadedPoints(this._runNumber), this.Maximum);

							// True when the chassis is still recording and this is its last run.
							// Example: NumRuns 3 and run number 2.
							bool lastRunWithChassisStillInRecord = this._chassis.IsRecording && this._chassis.NumRuns == this._runNumber + 1;

							// Any of these keeps the row in progress and resets the two-poll
							// count.
							if (lastRunWithChassisStillInRecord ||
								this.Value < this.Maximum ||
								this.Maximum == 0)
							{
								this.ProgressText = string.Format(Properties.Resources.RunLabelFormat, this._chassis.RunStartTime(this._runNumber).ToString(Properties.Resources.RunLabelDateTimeFormat), this.Value);		
								this._oncemore = false;
								this._complete = false;
							}
							else if (this._oncemore == false)
							{
								this._oncemore = true;
								this._complete = false;
								this.ProgressText = string.Format(Properties.Resources.RunLabelFormat, this._chassis.RunStartTime(this._runNumber).ToString(Properties.Resources.RunLabelDateTimeFormat), this.Value);
							}
							else
							{
								this._complete = true;
								this.ProgressText = string.Format(Properties.Resources.RunDownloadCompleteFormat, this._chassis.RunStartTime(this._runNumber).ToString(Properties.Resources.RunLabelDateTimeFormat), this._value);
							}
						}
					}
				}
				catch
				{}
			}
		}

		[System.ComponentModel.Browsable(true)]
		public string CheckText
		{
			get { return this._ckRun.Text; }
			private set { this._ckRun.Text = value; }
		}

		[System.ComponentModel.Browsable(true)]
		public bool Checked
		{
			get { return this._ckRun.Checked; }
			set { this._ckRun.Checked = value; }
		}

		[System.ComponentModel.Browsable(true)]
		public string ProgressText
		{
			get{ return this._progressText;}
			private set
			{
				// Only a changed text repaints the panel.
				if (this._progressText != value)
				{
					this._progressText = value;
					this._panelProgress.Invalidate();
				}
			}
		}

		private int _minimum = 0;
		[System.ComponentModel.Browsable(true)]
		public int Minimum
		{
			get{ return this._minimum;}
			private set
			{
				// Raising the minimum pushes the maximum up with it so the range stays valid.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Minimum must be greater than or equal to 0.");
				}

				if (this._minimum != value)
				{
					this._minimum = value;
					this._maximum = Math.Max(this._maximum, this._minimum);

					this._panelProgress.Invalidate();
				}
			}
		}

		private int _maximum = 0;
		[System.ComponentModel.Browsable(true)]
		public int Maximum
		{
			get{ return this._maximum;}
			private set
			{ 
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Maximum must be greater than or equal to 0.");
				}

				// Lowering the maximum pulls the minimum down with it.
				if (this._maximum != value)
				{
					this._maximum = value;
					this._minimum = Math.Min(this._minimum, this._maximum);
					
					this._panelProgress.Invalidate();
				}
			}
		}

		private int _value = 0;
		[System.ComponentModel.Browsable(true)]
		public int Value
		{
			get{ return this._value;}
			private set
			{
				// Value must lie within Minimum and Maximum, inclusive.
				if (value < this._minimum ||
					value > this._maximum)
				{
					throw new ArgumentOutOfRangeException(string.Format("Value of '{0}' is not valid for 'Value'. 'Value' should be between 'minimum' and 'maximum'.", value));
				}

				if (this._value != value)
				{
					this._value = value;

					this._panelProgress.Invalidate();
				}

				// Runs even when Value is unchanged: the Graph button is enabled only when some
				// points lie above the minimum.
				this._btnGraph.Enabled = value > this.Minimum;
			}
		}

		private bool _selected = false;
		[System.ComponentModel.Browsable(true)]
		public bool Selected
		{
			get { return this._selected; }
			set
			{
				// Invalidates the whole row so the selection highlight is drawn or cleared.
				if (this._selected != value)
				{
					this.Invalidate();
					this._selected = value;
				}
			}
		}

		/// <summary>
		/// Goes through the button's own click handling, so GraphButtonClicked is raised the same
		/// way as for a user click.
		/// </summary>
		public void GraphButtonPerformClick()
		{
			this._btnGraph.PerformClick();
		}

		#region Draw and Paint Methods
		private LinearGradientBrush _topBrushEmpty;
		private LinearGradientBrush _topBrushFilled;
		private Rectangle _topThirdRect;

		private LinearGradientBrush _bottomBrushEmpty;
		private LinearGradientBrush _bottomBrushFilled;
		private Rectangle _bottomRect;

		/// <summary>
		/// Repaints the panel, draws the selection highlight when selected, then paints the
		/// progress panel again through a new Graphics from CreateGraphics so it shows over the
		/// highlight.
		/// </summary>
		private void DataViewerRunProgress_Paint(object sender, PaintEventArgs e)
		{
			// Refresh the progress panel to keep it looking good.
			this._panelProgress.Refresh();

			if (this.Selected == true)
			{
				GraphicsPath roundRectPath = new GraphicsPath();
				Rectangle roundRect = new Rectangle(new Point(0, 0), this.ClientRectangle.Size);
				roundRect.Width -= 1;
				// The four lines trace the left, top, right and bottom edges, inset by Padding,
				// and bound the gradient fill and the black outline.
				roundRectPath.AddLine(roundRect.Left + this.Padding.Left, roundRect.Bottom, roundRect.Left + this.Padding.Left, roundRect.Top + this.Padding.Top);
				roundRectPath.AddLine(roundRect.Left + this.Padding.Left, roundRect.Top + this.Padding.Top, roundRect.Right - this.Padding.Right - 1, roundRect.Top + this.Padding.Top);
				roundRectPath.AddLine(roundRect.Right - this.Padding.Right - 1, roundRect.Top + this.Padding.Top, roundRect.Right - this.Padding.Right - 1, roundRect.Bottom);
				roundRectPath.AddLine(roundRect.Right - this.Padding.Right - 1, roundRect.Bottom - 1, roundRect.Left + this.Padding.Left, roundRect.Bottom - 1);

				// Note this transparency effect could drag down performance if you're dragging and a bunch of these controls are selected.
				PathGradientBrush roundRectBrush = new PathGradientBrush(roundRectPath);
				// The gradient centre sits on the top edge at 15% of the width, fading from light
				// grey to blue toward the path edges.
				roundRectBrush.CenterPoint = new PointF(this.ClientRectangle.Width * 0.15f, 0f);
				roundRectBrush.CenterColor = Color.FromArgb(240, 240, 240);
				roundRectBrush.SurroundColors = new Color[]{Color.FromArgb(145, 180, 219)};
				e.Graphics.FillRectangle(roundRectBrush, this.ClientRectangle);

				Pen blackPen = new Pen(Color.Black);
				e.Graphics.DrawPath(blackPen, roundRectPath);
			}

			_panelProgress_Paint(_panelProgress, new PaintEventArgs(_panelProgress.CreateGraphics(), _panelProgress.ClientRectangle));
		}

		/// <summary>
		/// Lays out the row: checkbox at the left margin, Graph button at the right, and the panel
		/// filling the space between, all centred vertically. Example: width 715, button width 50
		/// and a right margin of 3 place the button at x = 662.
		/// </summary>
		private void DataViewerRunProgress_SizeChanged(object sender, EventArgs e)
		{
			this.SuspendLayout();
			int verticalCenter = 0;
			verticalCenter = this.ClientRectangle.Height / 2;

			this._ckRun.Location = new Point(this._ckRun.Margin.Left, verticalCenter-(this._ckRun.Height/2));

			this._btnGraph.Location = new Point(this.ClientRectangle.Width - this._btnGraph.Width - this._btnGraph.Margin.Right, verticalCenter-(this._btnGraph.Height/2));

			this._panelProgress.Location = new Point(this._ckRun.Location.X + this._ckRun.Width + this._ckRun.Margin.Right + this._panelProgress.Margin.Left, verticalCenter-(this._panelProgress.Height/2));
			// Changing the panel width raises its SizeChanged, which rebuilds the brushes to the
			// new width.
			this._panelProgress.Width = this._btnGraph.Location.X - this._btnGraph.Margin.Left - this._panelProgress.Location.X - this._panelProgress.Margin.Right;

			this.ResumeLayout();
		}

		/// <summary>
		/// Splits the panel into a top third and a bottom two thirds that overlap by one pixel.
		/// Example: height 20 gives a top band of 6.67, truncated to 6, and a bottom band from y =
		/// 5 with a height of 14, so it reaches y = 19. All brushes run as vertical gradients at 90
		/// degrees.
		/// </summary>
		private void InitializeDrawingMembers()
		{
			Rectangle pScreen = this._panelProgress.ClientRectangle;

			RectangleF topThird = new RectangleF(0.0f, 0.0f, pScreen.Width, (float)(pScreen.Height / 3.0));
			this._topThirdRect = new Rectangle((int)topThird.Location.X, (int)topThird.Location.Y, (int)topThird.Size.Width, (int)topThird.Size.Height);
			this._topBrushFilled = new System.Drawing.Drawing2D.LinearGradientBrush(topThird, Color.FromArgb(205, 255, 205), Color.FromArgb(0, 200, 40), 90);
			this._topBrushEmpty = new System.Drawing.Drawing2D.LinearGradientBrush(topThird, SystemColors.ControlLightLight, SystemColors.Control, 90);

			RectangleF bottomTwoThirds = new RectangleF(0.0f, (topThird.Height - 1), topThird.Width, (pScreen.Height - topThird.Height) + 1);
			this._bottomRect = new Rectangle((int)bottomTwoThirds.X, (int)bottomTwoThirds.Y, (int)bottomTwoThirds.Width, (int)bottomTwoThirds.Height);
			this._bottomBrushFilled = new System.Drawing.Drawing2D.LinearGradientBrush(bottomTwoThirds, Color.FromArgb(0, 200, 40), Color.FromArgb(28, 226, 51), 90);
			this._bottomBrushEmpty = new System.Drawing.Drawing2D.LinearGradientBrush(bottomTwoThirds, SystemColors.Control, SystemColors.ControlDark, 90f);
		}
		#endregion


		#region Event Handling and Dispatch Methods
		/// <summary>
		/// The rectangles and brushes hold fixed widths, so they are rebuilt whenever the panel
		/// resizes.
		/// </summary>
		private void _panelProgress_SizeChanged(object sender, EventArgs e)
		{ 
			InitializeDrawingMembers();
		}

		private void _ckRun_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// With no subscriber the event is null, so lock throws ArgumentNullException and
				// the empty catch swallows it; a subscriber's exception is swallowed the same way.
				lock (this.CheckChanged)
				{
					if (CheckChanged != null)
					{
						this.CheckChanged(this, e);
					}
				}
			}
			catch
			{}
		}

		private void _btnGraph_Click(object sender, EventArgs e)
		{
			try
			{
				lock (this.GraphButtonClicked)
				{
					if (GraphButtonClicked != null)
					{
						this.GraphButtonClicked(this, e);
					}
				}
			}
			catch
			{}
		}
		#endregion


		#region IDisposable interface
		/// <summary>
		/// The shared timer keeps polling the other instances; the control itself is disposed too.
		/// </summary>
		void IDisposable.Dispose()
		{
			// A new delegate instance unsubscribes the existing one, because delegates compare
			// equal by target and method.
			if (this._chassis != null)
			{
				this._chassis.ConnectionChanged -= new ConnectionChangedEventHandler(_chassis_ConnectionChanged);
			}

			// Clearing these makes later CheckRun calls skip this row.
			this._chassis = null;
			this._runNumber = -1;
			this.Dispose();
		}
		#endregion


		#region ConnectionChangedHandler
		private delegate void RemoveRunDelegate(Control parent, Control runToRemove);
		/// <summary>
		/// Runs on the UI thread: it drops this row from the polled list, then takes it out of its
		/// parent; failures are swallowed.
		/// </summary>
		private void RemoveRun(Control parent, Control runToRemove)
		{
			try
			{
				_controls.Remove(this);
				parent.Controls.Remove(runToRemove);
			}
			catch
			{}
		}

		private void _chassis_ConnectionChanged(ConnectionChangedEventArgs e)
		{
			// The event may arrive on a non-UI thread. Clearing _chassis and _runNumber first
			// makes CheckRun skip this row. Removal from the parent and from the polled rows is then
			// marshalled to the UI thread.
			if (this._chassis != null && 
				e.Property == ConnectionState.Disconnected && 
				this.Parent != null)
			{
				this._chassis.ConnectionChanged -= new ConnectionChangedEventHandler(_chassis_ConnectionChanged);
				this._chassis = null;
				this._runNumber = -1;

				// Invoke blocks the event's thread until the removal has finished on the UI
				// thread.
				if (this.InvokeRequired == true)
				{
					this.Invoke(new RemoveRunDelegate(RemoveRun), new object[]{this.Parent, this});
				}
				else
				{
					RemoveRun(this.Parent, this);
				}
			}
		}
		#endregion
	}
}
