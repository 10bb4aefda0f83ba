/*
 * Draws one selectable row of a screen list. Each row has a thumbnail, a caption, a check box, a
 * page-number badge and an optional home icon, all over a rounded, gradient-filled background. The
 * size handler rebuilds the border path and the three gradient brushes. The paint handler then
 * fills and outlines that path according to the check state and the Selected flag. Clicks on any
 * child send focus to the check box, or to a zero-size button when the check box is disabled, so
 * the row still receives keys. Up and Down key releases are passed on as ArrowKeyUp and
 * ArrowKeyDown events. MoveUp, MoveDown, FocusUp and FocusDown act on the row's index among its
 * parent's controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo
{
	public class sytaZoScreenListItem : UserControl
	{
		private System.ComponentModel.IContainer components;

		#region Private Variables

		/// <summary>
		/// Shared between the two handlers: SizeChanged rebuilds this path and Paint fills and
		/// outlines it.
		/// </summary>
		GraphicsPath _borderPath = new GraphicsPath();
		CheckBox _ckCheck;
		System.Windows.Forms.PictureBox _pbImage;
		Label _lblText;
		Pen _penBorder;
		Pen _penBorderSelected;
		Brush _gradientBrushChecked;
		Brush _gradientBrushUnchecked;
		Brush _gradientBrushFocus;
		bool _bAlwaysChecked;
		bool _bAlwaysUnChecked;
		
		/// <summary>
		/// Straight edges start this far in from each corner; _kWidth below is the arc's bounding
		/// box, twice this radius, so each corner spans 4 pixels in both directions.
		/// </summary>
		const int _kArcRadius = 4;
		private System.Windows.Forms.PictureBox _pbHome;
		private System.Windows.Forms.Label _lblPageNumber;
		/// <summary>
		/// Zero-size button (0x0 in InitializeComponent) that takes focus when the check box is
		/// disabled, so key releases still reach _ckCheck_KeyUp.
		/// </summary>
		private System.Windows.Forms.Button _btnFocus;
		const int _kWidth = 8;
		#endregion

		public sytaZoScreenListItem()
		{
			InitializeComponent();

			// Calling the handlers directly creates the pens, path and brushes before the first
			// Paint, which uses them without null checks.
			sytaZoScreenListItem_SystemColorsChanged(this, new EventArgs());
			sytaZoScreenListItem_SizeChanged(this, new EventArgs());
			this.TabStop = false;
			_ckCheck.KeyUp +=new KeyEventHandler(_ckCheck_KeyUp);
			_btnFocus.KeyUp +=new KeyEventHandler(_ckCheck_KeyUp);
			_bAlwaysChecked = false;
			_bAlwaysUnChecked = false;
			Checked = false;
		}


		public sytaZoScreenListItem(GarvoNia.Chassis.ChassissytaZo.ScreenID id, string text, Image image, bool bEnabledScreenID)
		{
			InitializeComponent();
		
			sytaZoScreenListItem_SystemColorsChanged(this, new EventArgs());
			sytaZoScreenListItem_SizeChanged(this, new EventArgs());
			this.TabStop = false;
			// Unlike the parameterless constructor, this one also removes the check box from the
			// tab order.
			_ckCheck.TabStop = false;
			ScreenID = id;
			Text = text;
			Image = image;

			if (bEnabledScreenID == true)
			{
				Checked = true;
			}
			else
			{
				Checked = false;
			}
			_ckCheck.KeyUp +=new KeyEventHandler(_ckCheck_KeyUp);
			_btnFocus.KeyUp +=new KeyEventHandler(_ckCheck_KeyUp);
		}

		private void _ckChecked_ArrowKeyUp(object sender, KeyEventArgs e)
		{
			Invalidate();
			if (ArrowKeyUp != null) ArrowKeyUp(this,e);
		}

		[Bindable(false)]
		[Browsable(true)]
		public event KeyEventHandler ArrowKeyUp;

		private void _ckChecked_ArrowKeyDown(object sender, KeyEventArgs e)
		{
			Invalidate();
			if (ArrowKeyDown != null) ArrowKeyDown(this,e);
		}

		[Browsable(true)]
		[Bindable(false)]
		public event KeyEventHandler ArrowKeyDown;

		/// <summary>
		/// Shared by the check box and the hidden focus button. Up and Down are re-raised as this
		/// control's events and marked handled. Space toggles only while the check box is enabled,
		/// so an Always flag cannot be overridden from the keyboard.
		/// </summary>
		private void _ckCheck_KeyUp(object sender, KeyEventArgs e)
		{			
			if (e.KeyCode == Keys.Up)
			{
				_ckChecked_ArrowKeyUp(sender, e);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Down)
			{
				_ckChecked_ArrowKeyDown(sender, e);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Space)
			{
				if (_ckCheck.Enabled == true)
				{
					_ckCheck.Checked = !_ckCheck.Checked;
					e.Handled = true;
				}
			}
			else
			{
				e.Handled = false;
			}
		}

		private void sytaZoScreenListItem_Load(object sender, EventArgs e)
		{
		}

		#region Properties
		GarvoNia.Chassis.ChassissytaZo.ScreenID _id;
		[Bindable(false)]
		[Browsable(false)]
		public GarvoNia.Chassis.ChassissytaZo.ScreenID ScreenID
		{
			get { return _id; }
			set { _id = value; }
		}
		[Browsable(true)]
		[Bindable(false)]
		public override string Text
		{
			get { return _lblText.Text; }
			set { _lblText.Text = value; }
		}

		[Bindable(false)]
		[Browsable(true)]
		public Image Image
		{
			get { return _pbImage.BackgroundImage; }
			set { _pbImage.BackgroundImage = value; }
		}

		[Browsable(true)]
		[Bindable(false)]
		public ImageLayout ImageLayout
		{
			get { return _pbImage.BackgroundImageLayout; }
			set { _pbImage.BackgroundImageLayout = value; }
		}

		[Bindable(false)]
		[Browsable(true)]
		public bool Checked
		{
			get { return _ckCheck.Checked; }
			// Keeps the page badge's enabled state in step with the check; the CheckStateChanged
			// handler repeats this for user toggles.
			set
			{
				_ckCheck.Checked = value;
				_lblPageNumber.Enabled = value;
			}
		}

		[Browsable(true)]
		[Bindable(false)]
		public bool AlwaysChecked
		{
			get { return _bAlwaysChecked; }
			// True checks the item and locks it; false unchecks it and unlocks it. For example,
			// setting false on a checked item also clears the check.
			set
			{
				_bAlwaysChecked = value;
				Checked = value;
				_ckCheck.Enabled = !value;
			}
		}
		[Bindable(false)]
		[Browsable(true)]
		public bool AlwaysUnChecked
		{
			get { return _bAlwaysUnChecked; }
			// Mirrors AlwaysChecked: true unchecks the item and locks it, false checks it and
			// unlocks it.
			set
			{
				_bAlwaysUnChecked = value;
				Checked = !value;
				_ckCheck.Enabled = !value;
			}
		}
		[Bindable(false)]
		[Browsable(true)]
		int _number = 1;
		public int Number
		{
			get { return _number; }
			set
			{
				// Any assignment makes the badge visible, whatever its earlier state.
				_number = value;
				_lblPageNumber.Text = _number.ToString();
				_lblPageNumber.Visible = true;
			}
		}

		[Browsable(true)]
		[Bindable(false)]
		public bool HomeScreen
		{
			get { return _pbHome.Visible; }
			set { _pbHome.Visible = value; }
		}

		#endregion
		[Browsable(true)]
		[Bindable(false)]
		public event EventHandler CheckStateChanged;
		/// <summary>
		/// Repaint is needed because the background gradient depends on the check state.
		/// </summary>
		private void _ckChecked_CheckStateChanged(object sender, EventArgs e)
		{
			Invalidate();
			_lblPageNumber.Enabled = Checked;
			if (CheckStateChanged != null) CheckStateChanged(this, e);
		}
		/// <summary>
		/// The base gradient is drawn first and the focus gradient goes over it when Selected. The
		/// outline comes last, drawn with the 3-pixel pen when selected and the thin one otherwise.
		/// </summary>
		private void sytaZoScreenListItem_Paint(object sender, PaintEventArgs e)
		{
			if(_ckCheck.Checked)
			{
				e.Graphics.FillPath(_gradientBrushChecked, _borderPath);
			}
			else
			{
				e.Graphics.FillPath(_gradientBrushUnchecked, _borderPath);
			}
			if (_selected == true)
			{
				e.Graphics.FillPath(_gradientBrushFocus, _borderPath);
			}
			e.Graphics.DrawPath(_selected == true?_penBorderSelected:_penBorder, _borderPath);
		}

		/// <summary>
		/// Pens are rebuilt from the current system colors so the border follows theme changes.
		/// </summary>
		private void sytaZoScreenListItem_SystemColorsChanged(object sender, EventArgs e)
		{
			_penBorder = new Pen(System.Drawing.SystemColors.ControlDark);
			_penBorderSelected = new Pen(System.Drawing.SystemColors.ControlText, 3);
		}


        /// <summary>
        /// Builds the rounded outline from four 90-degree arcs and the edges between them. Right
        /// and bottom coordinates subtract 1 so a 1-pixel pen stays inside the client area. At the
        /// default 327x100 size, the top edge runs from x=4 to x=322. The top-right arc box sits at
        /// x=318, y=0, and the bottom arcs start at y=91.
        /// </summary>
        private void sytaZoScreenListItem_SizeChanged(object sender, EventArgs e)
        {
            System.Drawing.Point[] pts1 = new Point[2];
            System.Drawing.Point[] pts2 = new Point[2];
            System.Drawing.Point[] pts3 = new Point[2];
            System.Drawing.Point[] pts4 = new Point[2];

            pts1[0].X = ClientRectangle.Left + _kArcRadius;
            pts1[0].Y = ClientRectangle.Top;

            pts1[1].X = ClientRectangle.Right - _kArcRadius - 1;
            pts1[1].Y = ClientRectangle.Top;
            pts2[0].X = ClientRectangle.Left + _kArcRadius;
            pts2[0].Y = ClientRectangle.Bottom - 1;

            pts2[1].X = ClientRectangle.Right - _kArcRadius - 1;
            pts2[1].Y = ClientRectangle.Bottom - 1;

            pts3[0].X = ClientRectangle.Left;
            pts3[0].Y = ClientRectangle.Top + _kArcRadius;
            pts3[1].X = ClientRectangle.Left;
            pts3[1].Y = (ClientRectangle.Bottom - _kArcRadius) - 1;

            pts4[0].X = (ClientRectangle.Right - 1);
            pts4[0].Y = ClientRectangle.Top + _kArcRadius;
            pts4[1].X = (ClientRectangle.Right - 1);
            pts4[1].Y = (ClientRectangle.Bottom - _kArcRadius) - 1;
            // Without the reset, every resize would append another outline to the path.
            _borderPath.Reset();

            _borderPath.AddArc(0, 0, _kWidth, _kWidth, 180, 90);
            _borderPath.AddLine(pts1[0], pts1[1]);
            _borderPath.AddArc(ClientRectangle.Right - _kWidth - 1, ClientRectangle.Top, _kWidth, _kWidth, 270, 90);
            _borderPath.AddLine(pts4[0], pts4[1]);
            _borderPath.AddArc(ClientRectangle.Right - _kWidth - 1, ClientRectangle.Bottom - _kWidth - 1, _kWidth, _kWidth, 0, 90);
            _borderPath.AddLine(pts2[0], pts2[0]);
            _borderPath.AddArc(0, ClientRectangle.Bottom - _kWidth - 1, _kWidth, _kWidth, 90, 90);
            _borderPath.AddLine(pts3[0], pts3[1]);

            // Brushes span the whole client rectangle at 80 degrees, close to vertical, so they
            // must be recreated whenever the size changes.
            _gradientBrushChecked = new LinearGradientBrush(ClientRectangle, Color.FromArgb(240, 240, 240), Color.FromArgb(145, 180, 219), 80);
            _gradientBrushUnchecked = new LinearGradientBrush(ClientRectangle, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.Control, 80);
            _gradientBrushFocus = new LinearGradientBrush(ClientRectangle, Color.FromArgb(240, 240, 240), Color.FromArgb(255, 194, 105), 80);
        }
		/// <summary>
		/// Every click route ends here. The choice of focus target matches the key handling: the
		/// check box when it can toggle, otherwise the hidden button.
		/// </summary>
		private void _lblText_Click(object sender, EventArgs e)
		{
			if (_ckCheck.Enabled == true)
			{
				_ckCheck.Focus();
			}
			else
			{
				_btnFocus.Focus();
			}
		}

		/// <summary>
		/// Double-clicks behave like single clicks; the image and the control itself chain through
		/// here to the same focus logic.
		/// </summary>
		private void _lblText_DoubleClick(object sender, EventArgs e)
		{
			_lblText_Click(sender,e);
		}

		private void _pbImage_Click(object sender, EventArgs e)
		{
			_lblText_DoubleClick(sender,e);
		}

		private void sytaZoScreenListItem_Click(object sender, EventArgs e)
		{
			_lblText_DoubleClick(sender, e);
		}
		protected override void 
			Dispose(
			bool disposing )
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

		private void InitializeComponent() {
            this._ckCheck = (new System.Windows.Forms.CheckBox());
            this._pbImage = (new System.Windows.Forms.PictureBox());
            this._lblText = (new System.Windows.Forms.Label());
            this._pbHome = (new System.Windows.Forms.PictureBox());
            this._lblPageNumber = (new System.Windows.Forms.Label());
            this._btnFocus = (new System.Windows.Forms.Button());
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbHome)).BeginInit();
            this.SuspendLayout();
            // 
            // _ckCheck
            // 
            this._ckCheck.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._ckCheck.AutoSize = true;
            this._ckCheck.BackColor = System.Drawing.Color.Transparent;
            this._ckCheck.Location = new System.Drawing.Point(285, 9);
            this._ckCheck.Name = "_ckCheck";
            this._ckCheck.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this._ckCheck.Size = new System.Drawing.Size(25, 14);
            this._ckCheck.TabIndex = 0;
            this._ckCheck.UseVisualStyleBackColor = false;
            this._ckCheck.CheckStateChanged += new System.EventHandler(this._ckChecked_CheckStateChanged);
            // 
            // _pbImage
            // 
            this._pbImage.BackColor = System.Drawing.Color.Transparent;
            this._pbImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._pbImage.Location = new System.Drawing.Point(10, 9);
            this._pbImage.Margin = new System.Windows.Forms.Padding(0);
            this._pbImage.MaximumSize = new System.Drawing.Size(132, 84);
            this._pbImage.MinimumSize = new System.Drawing.Size(132, 84);
            this._pbImage.Name = "_pbImage";
            this._pbImage.Size = new System.Drawing.Size(132, 84);
            this._pbImage.TabIndex = 1;
            this._pbImage.TabStop = false;
            this._pbImage.Click += new System.EventHandler(this._pbImage_Click);
            // 
            // _lblText
            // 
            this._lblText.BackColor = System.Drawing.Color.Transparent;
            this._lblText.CausesValidation = false;
            this._lblText.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblText.Location = new System.Drawing.Point(146, 26);
            this._lblText.Name = "_lblText";
            this._lblText.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this._lblText.Size = new System.Drawing.Size(158, 42);
            this._lblText.TabIndex = 2;
            this._lblText.Text = "Average Measurement Upper";
            this._lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lblText.UseMnemonic = false;
            this._lblText.Click += new System.EventHandler(this._lblText_Click);
            this._lblText.DoubleClick += new System.EventHandler(this._lblText_DoubleClick);
            // 
            // _pbHome
            // 
            this._pbHome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._pbHome.BackColor = System.Drawing.Color.Transparent;
            this._pbHome.BackgroundImage = global::GarvoNia.sytaZo.PluginConfig.Properties.Resources.Home;
            this._pbHome.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._pbHome.Location = new System.Drawing.Point(237, 63);
            this._pbHome.Name = "_pbHome";
            this._pbHome.Size = new System.Drawing.Size(40, 30);
            this._pbHome.TabIndex = 3;
            this._pbHome.TabStop = false;
            this._pbHome.Visible = false;
            this._pbHome.Click += new System.EventHandler(this._lblText_Click);
            this._pbHome.DoubleClick += new System.EventHandler(this._lblText_DoubleClick);
            // 
            // _lblPageNumber
            // 
            this._lblPageNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._lblPageNumber.BackColor = System.Drawing.Color.Transparent;
            this._lblPageNumber.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblPageNumber.Image = global::GarvoNia.sytaZo.PluginConfig.Properties.Resources.NmbrFrm_icon;
            this._lblPageNumber.Location = new System.Drawing.Point(281, 63);
            this._lblPageNumber.Margin = new System.Windows.Forms.Padding(0);
            this._lblPageNumber.Name = "_lblPageNumber";
            this._lblPageNumber.Size = new System.Drawing.Size(40, 30);
            this._lblPageNumber.TabIndex = 4;
            this._lblPageNumber.Text = "10";
            this._lblPageNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._lblPageNumber.Click += new System.EventHandler(this._lblText_Click);
            this._lblPageNumber.DoubleClick += new System.EventHandler(this._lblText_DoubleClick);
            // 
            // _btnFocus
            // 
            this._btnFocus.Location = new System.Drawing.Point(227, 4);
            this._btnFocus.Name = "_btnFocus";
            this._btnFocus.Size = new System.Drawing.Size(0, 0);
            this._btnFocus.TabIndex = 5;
            this._btnFocus.Text = "button1";
            this._btnFocus.UseVisualStyleBackColor = true;
            // 
            // sytaZoScreenListItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnFocus);
            this.Controls.Add(this._lblPageNumber);
            this.Controls.Add(this._pbHome);
            this.Controls.Add(this._lblText);
            this.Controls.Add(this._pbImage);
            this.Controls.Add(this._ckCheck);
            this.Name = "sytaZoScreenListItem";
            this.Size = new System.Drawing.Size(327, 100);
            this.Load += new System.EventHandler(this.sytaZoScreenListItem_Load);
            this.SizeChanged += new System.EventHandler(this.sytaZoScreenListItem_SizeChanged);
            this.Click += new System.EventHandler(this.sytaZoScreenListItem_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.sytaZoScreenListItem_Paint);
            this.Enter += new System.EventHandler(this.sytaZoScreenListItem_Enter);
            this.Leave += new System.EventHandler(this.sytaZoScreenListItem_Leave);
            this.ChangeUICues += new System.Windows.Forms.UICuesEventHandler(this.sytaZoScreenListItem_ChangeUICues);
            this.SystemColorsChanged += new System.EventHandler(this.sytaZoScreenListItem_SystemColorsChanged);
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbHome)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		public event EventHandler SelectedItemChanged;

		/// <summary>
		/// Repaints, moves focus onto the proper child and then tells listeners that this row
		/// became the current one.
		/// </summary>
		private void sytaZoScreenListItem_Enter(object sender, EventArgs e)
		{
			Invalidate();
			_lblText_Click(sender, e);
			if (SelectedItemChanged != null) SelectedItemChanged(this, e);
		}

		private void sytaZoScreenListItem_Leave(object sender, EventArgs e)
		{
			Invalidate();
		}
 		/// <summary>
 		/// Set only by callers: Enter and Leave repaint but never change this flag.
 		/// </summary>
 		bool _selected;
		[Browsable(false)]
		public bool Selected
		{
			get { return _selected; }
			set
			{	
				// Repaints only when the value really changes.
				if (_selected != value)
				{
					Invalidate();
				}
				_selected = value;
			}
		}
 
		private void sytaZoScreenListItem_ChangeUICues(object sender, UICuesEventArgs e)
		{
			// Repaint when keyboard focus cues change so the outline reflects the new state.
			if (e.ChangeFocus == true) 
			{
				this.Invalidate();
			}
		}

		/// <summary>
		/// Position is the index in the parent's Controls collection, so a parent must be set
		/// before this is read.
		/// </summary>
		public bool CanMoveUp
		{
			get
			{
				int index = Parent.Controls.IndexOf(this);
				return index > 0;
			}
		}

		/// <summary>
		/// Relies on CanMoveUp having been checked first, because it always subtracts one from the
		/// index.
		/// </summary>
		public void MoveUp()
		{
			int index = Parent.Controls.IndexOf(this);
			Parent.Controls.SetChildIndex(this, index - 1);
		}

		public bool CanMoveDown
		{
			get
			{
				int index = Parent.Controls.IndexOf(this);
                return index < Parent.Controls.Count - 1;
			}
		}

		/// <summary>
		/// Relies on CanMoveDown having been checked first, because it always adds one to the
		/// index.
		/// </summary>
		public void MoveDown()
		{
			int index = Parent.Controls.IndexOf(this);
			Parent.Controls.SetChildIndex(this, index + 1);
		}

		/// <summary>
		/// Needs a sibling at the next index, which CanMoveDown reports; FocusUp likewise needs one
		/// at the previous index.
		/// </summary>
		public void FocusDown()
		{
			int index = Parent.Controls.IndexOf(this);
			Parent.Controls[index + 1].Focus();
		}

		public void FocusUp()
		{
			int index = Parent.Controls.IndexOf(this);
			Parent.Controls[index - 1].Focus();
		}
	}
}
