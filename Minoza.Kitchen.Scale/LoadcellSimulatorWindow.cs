/*
 * Floating, always-on-top tool window that drives the scale simulator. The numeric box, track bar
 * and preset buttons all set the simulated plate weight through SetPlateWeight. That method clamps
 * the value, hands it to the simulator and mirrors it into both input controls. A 200 ms timer
 * reads the simulator's weight data back and shows net weight, status, tare and zero offset, so
 * the labels reflect the simulator's output rather than the entered value. The timer is disposed
 * when the form closes.
 */
using Minoza.Scale.Hardware.Loadcell;

namespace Minoza.Kitchen.Scale;

/// <summary>
/// Zwevend werkblad om de weegschaal-simulator te sturen: op het plateau
/// zetten, wegnemen, bijschenken, onstabiel of storing.
/// </summary>
internal class LoadcellSimulatorWindow : Form
{
    private readonly SimulatorWeightService _simulator;
    private readonly NumericUpDown _weightInput = new();
    private readonly TrackBar _trackBar = new();
    private readonly CheckBox _unstableCheckBox = new();
    private readonly Label _netLabel = new();
    private readonly Label _detailLabel = new();
    /// <summary>
    /// Polls the simulator five times a second for RefreshStatus.
    /// </summary>
    private readonly System.Windows.Forms.Timer _refreshTimer = new() { Interval = 200 };
    /// <summary>
    /// True while SetPlateWeight writes to the input controls. Their ValueChanged handlers call
    /// SetPlateWeight again, and this flag makes those nested calls return at once.
    /// </summary>
    private bool _updating;

    public LoadcellSimulatorWindow(SimulatorWeightService simulator)
    {
        _simulator = simulator;

        Text = "Weegschaal-simulator";
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        TopMost = true;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96, 96);
        Font = new Font("Segoe UI", 10.5f);
        BackColor = Color.FromArgb(0xFA, 0xF6, 0xF1);
        Padding = new Padding(14);
        MinimumSize = new Size(480, 0);
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;

        var root = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
        };

        _netLabel.AutoSize = true;
        _netLabel.Font = new Font("Segoe UI", 26f, FontStyle.Bold);
        _netLabel.ForeColor = Color.FromArgb(0x4E, 0x31, 0x18);
        _netLabel.Margin = new Padding(0, 0, 0, 2);
        _detailLabel.AutoSize = true;
        _detailLabel.ForeColor = Color.FromArgb(0x7A, 0x66, 0x54);
        _detailLabel.Margin = new Padding(0, 0, 0, 12);
        root.Controls.Add(_netLabel);
        root.Controls.Add(_detailLabel);

        // Op het plateau: getal, schuifbalk en snelknoppen.
        var plateRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 0, 0, 4) };
        plateRow.Controls.Add(new Label
        {
            Text = "Op het plateau (kg)",
            AutoSize = true,
            Anchor = AnchorStyles.Left,
            Margin = new Padding(0, 6, 10, 0),
        });

        // The box allows −1 to 20 kg in 5 g steps. SetPlateWeight reuses its Minimum and Maximum
        // as clamp bounds, so the simulator can be given a negative plate weight down to −1 kg.
        _weightInput.DecimalPlaces = 3;
        _weightInput.Increment = 0.005m;
        _weightInput.Minimum = -1;
        _weightInput.Maximum = 20;
        _weightInput.Width = 130;
        _weightInput.Font = new Font("Segoe UI", 12f);
        _weightInput.ValueChanged += (_, _) => SetPlateWeight(_weightInput.Value);
        plateRow.Controls.Add(_weightInput);
        root.Controls.Add(plateRow);

        // The track bar works in grams from 0 to 15000, so it covers 0 to 15 kg only. Its handler
        // divides by 1000 to get kilograms, e.g. 2500 becomes 2.5 kg.
        _trackBar.Minimum = 0;
        _trackBar.Maximum = 15000;
        _trackBar.SmallChange = 5;
        _trackBar.LargeChange = 250;
        _trackBar.TickFrequency = 1000;
        _trackBar.Dock = DockStyle.Fill;
        _trackBar.Margin = new Padding(0, 0, 0, 10);
        _trackBar.ValueChanged += (_, _) => SetPlateWeight(_trackBar.Value / 1000m);
        root.Controls.Add(_trackBar);

        root.Controls.Add(SectionLabel("Neerzetten"));
        var bowlRow = ButtonRow();
        bowlRow.Controls.Add(CreateButton("Leeg", () => SetPlateWeight(0)));
        // Each iteration of foreach has its own variable, so every button's lambda keeps its own
        // weight.
        foreach (var weight in new[] { 0.25m, 0.5m, 1m, 2.5m, 5m })
        {
            bowlRow.Controls.Add(CreateButton($"{weight:0.##} kg", () => SetPlateWeight(weight)));
        }
        root.Controls.Add(bowlRow);

        root.Controls.Add(SectionLabel("Bijschenken"));
        var nudgeRow = ButtonRow();
        foreach (var grams in new[] { -50, -10, 10, 50, 100, 250 })
        {
            // Grams become kilograms once, e.g. −50 becomes −0.050. It is added to the simulator's
            // plate weight as it is at click time, not when the button was built.
            var delta = grams / 1000m;
            nudgeRow.Controls.Add(CreateButton(grams > 0 ? $"+{grams} g" : $"{grams} g",
                () => SetPlateWeight(_simulator.PlateWeight + delta)));
        }
        root.Controls.Add(nudgeRow);

        root.Controls.Add(SectionLabel("Storingen"));
        var extraRow = ButtonRow();
        // 16 kg is above the track bar's 15 kg top, so the bar stops at its end while the numeric
        // box shows 16.000.
        extraRow.Controls.Add(CreateButton("Overbelast", () => SetPlateWeight(16m)));
        // Puts the plate 100 g below the current zero offset. The result is then clamped to −1..20
        // kg like any other value.
        extraRow.Controls.Add(CreateButton("Onderbelast", () => SetPlateWeight(_simulator.ZeroOffset - 0.100m)));
        _unstableCheckBox.Text = "Instabiel houden";
        _unstableCheckBox.AutoSize = true;
        _unstableCheckBox.Margin = new Padding(10, 10, 0, 0);
        // The checkbox writes ForceUnstable directly, without going through SetPlateWeight.
        _unstableCheckBox.CheckedChanged += (_, _) => _simulator.ForceUnstable = _unstableCheckBox.Checked;
        extraRow.Controls.Add(_unstableCheckBox);
        root.Controls.Add(extraRow);

        Controls.Add(root);

        _refreshTimer.Tick += (_, _) => RefreshStatus();
        _refreshTimer.Start();

        // Pushes the simulator's current weight through SetPlateWeight, clamped, so the simulator
        // and both controls start from the same value.
        SetPlateWeight(_simulator.PlateWeight);
        RefreshStatus();
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Rechtsonder in beeld, met een kleine marge.
        var working = Screen.FromControl(this).WorkingArea;
        // Placement uses the form's width and height as they are at load. It puts the window 20
        // pixels in from the right and bottom edges of the screen's working area.
        Location = new Point(working.Right - Width - 20, working.Bottom - Height - 20);
    }

    private static Label SectionLabel(string text) => new()
    {
        Text = text.ToUpperInvariant(),
        AutoSize = true,
        Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
        ForeColor = Color.FromArgb(0x7A, 0x66, 0x54),
        Margin = new Padding(0, 6, 0, 2),
    };

    private static FlowLayoutPanel ButtonRow() => new()
    {
        AutoSize = true,
        AutoSizeMode = AutoSizeMode.GrowAndShrink,
        WrapContents = true,
        MaximumSize = new Size(560, 0),
        Margin = new Padding(0, 0, 0, 4),
    };

    private static Button CreateButton(string text, Action onClick)
    {
        var button = new Button
        {
            Text = text,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            MinimumSize = new Size(76, 38),
            Padding = new Padding(6, 2, 6, 2),
            Margin = new Padding(0, 0, 6, 6),
            BackColor = Color.White,
            FlatStyle = FlatStyle.Flat,
        };
        button.FlatAppearance.BorderColor = Color.FromArgb(0xE4, 0xD6, 0xC6);
        button.Click += (_, _) => onClick();
        return button;
    }

    private void SetPlateWeight(decimal weight)
    {
        if (_updating)
        {
            return;
        }

        _updating = true;
        try
        {
            // Clamping to the numeric box's range keeps its Value setter from throwing for
            // out-of-range input. For example, −2 becomes −1 and 16 stays 16.
            weight = Math.Clamp(weight, _weightInput.Minimum, _weightInput.Maximum);
            _simulator.PlateWeight = weight;
            _weightInput.Value = weight;
            // The track bar gets grams clamped to its own range: 0.25 kg gives 250, −0.1 kg gives
            // 0, and 16 kg gives 15000.
            _trackBar.Value = (int)Math.Clamp(weight * 1000m, _trackBar.Minimum, _trackBar.Maximum);
        }
        finally
        {
            // The flag is reset in finally so that a throwing setter does not leave every later
            // SetPlateWeight call ignored.
            _updating = false;
        }
    }

    private void RefreshStatus()
    {
        var data = _simulator.WeightData;
        _netLabel.Text = $"{data.Weight:0.000} kg";
        // Any status other than stable, unstable or overloaded is shown as underloaded.
        var status = data.LoadcellStatus switch
        {
            LoadcellStatus.Stable => "stabiel",
            LoadcellStatus.Unstable => "niet stabiel",
            LoadcellStatus.Overloaded => "overbelast",
            _ => "onderbelast",
        };
        _detailLabel.Text = $"Netto · {status} · tarra {data.Tarra:0.000} kg · nul {_simulator.ZeroOffset:0.000} kg";
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // Stops the 200 ms polling once the window is gone.
        _refreshTimer.Dispose();
        base.OnFormClosed(e);
    }
}
