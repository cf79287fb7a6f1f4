namespace CalraTor;

partial class GlavnaForma
{
    private System.ComponentModel.IContainer components = null!;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        tablica = new TableLayoutPanel();
        panelGumbi = new FlowLayoutPanel();
        btnZakazi = new Button();
        btnOcistiRed = new Button();
        chkAutoRun = new CheckBox();
        lblStanje = new Label();
        gridKonfiguracije = new DataGridView();
        colZadnjePokretanje = new DataGridViewTextBoxColumn();
        grpIzvodiSe = new GroupBox();
        gridIzvodiSe = new DataGridView();
        grpNaCekanju = new GroupBox();
        gridNaCekanju = new DataGridView();
        txtLog = new TextBox();
        btnOcistiLog = new Button();
        timer = new System.Windows.Forms.Timer(components);

        tablica.ColumnCount = 2;
        tablica.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tablica.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tablica.RowCount = 4;
        tablica.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tablica.RowStyles.Add(new RowStyle(SizeType.Percent, 35F));
        tablica.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
        tablica.RowStyles.Add(new RowStyle(SizeType.Percent, 40F));
        tablica.Dock = DockStyle.Fill;
        tablica.Controls.Add(panelGumbi, 0, 0);
        tablica.SetColumnSpan(panelGumbi, 2);
        tablica.Controls.Add(gridKonfiguracije, 0, 1);
        tablica.SetColumnSpan(gridKonfiguracije, 2);
        tablica.Controls.Add(grpIzvodiSe, 0, 2);
        tablica.Controls.Add(grpNaCekanju, 1, 2);
        tablica.Controls.Add(txtLog, 0, 3);
        tablica.SetColumnSpan(txtLog, 2);

        panelGumbi.AutoSize = true;
        panelGumbi.Dock = DockStyle.Fill;
        panelGumbi.Controls.AddRange(new Control[] { btnZakazi, btnOcistiRed, btnOcistiLog, chkAutoRun, lblStanje });

        btnZakazi.AutoSize = true;
        btnZakazi.Text = "Zakaži odabranu";
        btnZakazi.Click += btnZakazi_Click;

        btnOcistiRed.AutoSize = true;
        btnOcistiRed.Text = "Očisti red čekanja";
        btnOcistiRed.Click += btnOcistiRed_Click;

        chkAutoRun.AutoSize = true;
        chkAutoRun.Text = "Globalno automatsko pokretanje";

        lblStanje.AutoSize = true;
        lblStanje.Padding = new Padding(0, 6, 0, 0);

        PripremiGrid(gridKonfiguracije);
        gridKonfiguracije.Columns.Add("colNaziv", "Naziv");
        gridKonfiguracije.Columns.Add("colTipVage", "Tip vage");
        gridKonfiguracije.Columns.Add("colAktivna", "Aktivna");
        gridKonfiguracije.Columns.Add("colAutoRun", "Automatski");
        gridKonfiguracije.Columns.Add("colBrojVaga", "Broj vaga");
        colZadnjePokretanje.HeaderText = "Zadnje pokretanje";
        gridKonfiguracije.Columns.Add(colZadnjePokretanje);

        grpIzvodiSe.Text = "Izvodi se";
        grpIzvodiSe.Dock = DockStyle.Fill;
        grpIzvodiSe.Controls.Add(gridIzvodiSe);
        PripremiGrid(gridIzvodiSe);

        grpNaCekanju.Text = "Na čekanju";
        grpNaCekanju.Dock = DockStyle.Fill;
        grpNaCekanju.Controls.Add(gridNaCekanju);
        PripremiGrid(gridNaCekanju);

        txtLog.Multiline = true;
        txtLog.Dock = DockStyle.Fill;
        txtLog.ReadOnly = true;
        txtLog.ScrollBars = ScrollBars.Both;
        txtLog.WordWrap = false;

        btnOcistiLog.AutoSize = true;
        btnOcistiLog.Text = "Očisti log";
        btnOcistiLog.Click += btnOcistiLog_Click;

        timer.Interval = 1000;
        timer.Tick += timer_Tick;

        ClientSize = new Size(1000, 700);
        Controls.Add(tablica);
        Text = "CalraTor";
        Load += GlavnaForma_Load;
        FormClosed += GlavnaForma_FormClosed;
    }

    private static void PripremiGrid(DataGridView grid)
    {
        grid.Dock = DockStyle.Fill;
        grid.ReadOnly = true;
        grid.AllowUserToAddRows = false;
        grid.AllowUserToDeleteRows = false;
        grid.MultiSelect = false;
        grid.RowHeadersVisible = false;
        grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
    }

    internal TableLayoutPanel tablica;
    internal FlowLayoutPanel panelGumbi;
    internal Button btnZakazi;
    internal Button btnOcistiRed;
    internal CheckBox chkAutoRun;
    internal Label lblStanje;
    internal DataGridView gridKonfiguracije;
    internal DataGridViewTextBoxColumn colZadnjePokretanje;
    internal GroupBox grpIzvodiSe;
    internal DataGridView gridIzvodiSe;
    internal GroupBox grpNaCekanju;
    internal DataGridView gridNaCekanju;
    internal TextBox txtLog;
    internal Button btnOcistiLog;
    internal System.Windows.Forms.Timer timer;
}
