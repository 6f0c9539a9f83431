/*
 * Loads the companies a user may see, marks which are enabled from the user's roles, and builds
 * per-company payment and debt charts. The constructor stores the user id and calls SeedData,
 * which loads roles, picks the current year and week, fills the Years and Weeks lists, and hands
 * the company list to CreateCharts. CreateCharts fills each company's chart series and labels,
 * then publishes them split across Companies and Companies2. Changing SelectedYear reloads that
 * year's weeks and re-picks the selected week.
 */
#nullable disable
using Logic.Managers;
using Logic.Managers.Auth;
using Logic.Managers.CONTPAQ;
using Logic.Managers.Util;
using Logic.Models;
using Logic.Models.Auth;
using Logic.Models.CONTPAQ;
using Logic.Models.Util;
using LiveCharts;
using LiveCharts.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;

namespace BrataVan.ViewModel.Shared
{
    public class CompanyViewModel : INotifyPropertyChanged
    {
        #region "Variables"
        UTIL_WeekManager weekManager = new UTIL_WeekManager();
        FIN_CompanyManager companyManager = new FIN_CompanyManager();
        Contpaq_CustomerManager customerManager = new Contpaq_CustomerManager();
        /// <summary>
        /// Only SeedData uses this weekManager field; SelectYear_Callback builds its own local
        /// manager.
        /// </summary>
        UTIL_ThirdPartyApiManager thirdPartyApiManager = new UTIL_ThirdPartyApiManager();

        private UTIL_Week _selectedWeek;
        private int _selectedYear;
        #endregion

        #region "Propiedades"
        /// <summary>
        /// Must be set before SeedData runs, because the role lookup reads it.
        /// </summary>
        public int _IdUsuario { get; set; }
        public UTIL_Week SelectedWeek
        {
            get { return _selectedWeek; }
            set
            {
                if (value != null)
                {
                    // A previous null week counts as Week_Id 0, so a first week whose Week_Id is 0
                    // does not trigger the callback.
                    bool callback = value.Week_Id != (_selectedWeek?.Week_Id ?? 0);
                    _selectedWeek = value;
                    OnPropertyChanged(nameof(SelectedWeek));
                    if (callback) SelectWeek_Callback();
                }
                else OnPropertyChanged(nameof(SelectedWeek));
            }
        }
        public int SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                bool callback = true;
                // Assigning the year already held only raises the notification, without reloading
                // weeks.
                if (value != _selectedYear)
                {
                    _selectedYear = value;
                    OnPropertyChanged(nameof(SelectedYear));
                    if (callback) SelectYear_Callback();
                }
                else OnPropertyChanged(nameof(SelectedYear));
            }
        }
        ObservableCollection<Company> _companies;
        public ObservableCollection<Company> Companies
        {
            get
            {
                return this._companies;
            }
            set
            {
                this._companies = value;
                OnPropertyChanged(nameof(Companies));
            }
        }
        ObservableCollection<Company> _companies2;
        public ObservableCollection<Company> Companies2
        {
            get
            {
                return this._companies2;
            }
            set
            {
                this._companies2 = value;
                OnPropertyChanged(nameof(Companies2));
            }
        }
        ObservableCollection<UTIL_Week> _weeks;
        public ObservableCollection<UTIL_Week> Weeks
        {
            get { return _weeks; }
            set { _weeks = value; OnPropertyChanged(nameof(Weeks)); }
        }
        ObservableCollection<int> _years;
        public ObservableCollection<int> Years
        {
            get { return _years; }
            set { _years = value; OnPropertyChanged(nameof(Years)); }
        }
        #endregion

        #region "Globales"
        /// <summary>
        /// Starts as an empty list so Weeks can still be built when the week load fails.
        /// </summary>
        List<UTIL_Week> _allWeeks = new List<UTIL_Week>();
        List<int> _allYears;
        #endregion

        #region "Constructor"
        public CompanyViewModel(int idUsuario)
        {
            _IdUsuario = idUsuario;
            SeedData();
        }
        #endregion

        #region "Metodos"
        public void SeedData()
        {
            try
            {
                // Roles below only set IsEnabled to true, so each company keeps the IsEnabled
                // value it was loaded with unless a role matches it.
                List<Company> companiesData = companyManager.GetAllBy();
                AUT_UserManager userRolManager = new AUT_UserManager();

                List<AUT_UserRoles> userRoles = new List<AUT_UserRoles>();
                userRoles = userRolManager.GetRoles(_IdUsuario);


                // Each finance role enables one company by Id_Empresa: Agro-Mich 1, Agro-Jal 7,
                // TRM 2, Villita 3, Empacadora 4. The Acopio Agro-Mich role also enables 1.
                if (AUT_RoleManager.IsRoleInList(userRoles, "Finanzas Agro-Mich"))
                {
                    companiesData.Where(c => c.Id_Empresa == 1).FirstOrDefault().IsEnabled = true;
                }
                if (AUT_RoleManager.IsRoleInList(userRoles, "Finanzas Agro-Jal"))
                {
                    companiesData.Where(c => c.Id_Empresa == 7).FirstOrDefault().IsEnabled = true;
                }
                if (AUT_RoleManager.IsRoleInList(userRoles, "Finanzas TRM"))
                {
                    companiesData.Where(c => c.Id_Empresa == 2).FirstOrDefault().IsEnabled = true;
                }
                if (AUT_RoleManager.IsRoleInList(userRoles, "Finanzas Villita"))
                {
                    companiesData.Where(c => c.Id_Empresa == 3).FirstOrDefault().IsEnabled = true;
                }
                if (AUT_RoleManager.IsRoleInList(userRoles, "Finanzas Empacadora"))
                {
                    companiesData.Where(c => c.Id_Empresa == 4).FirstOrDefault().IsEnabled = true;
                }
                if (AUT_RoleManager.IsRoleInList(userRoles, "Acopio Agro-Mich"))
                {
                    companiesData.Where(c => c.Id_Empresa == 1).FirstOrDefault().IsEnabled = true;
                }

                bool ConSeguimientoSemanal = false;
                // Supervisor or Sistemas enables every loaded company, regardless of the checks
                // above.
                if (AUT_RoleManager.IsRoleInList(userRoles, "Supervisor") || AUT_RoleManager.IsRoleInList(userRoles, "Sistemas"))
                {
                    foreach (Company item in companiesData)
                    {
                        item.IsEnabled = true;
                    }
                }


                _allYears = new List<int> { 2024, 2025, 2026 };
                // Picks the current year only if it is in the list; otherwise FirstOrDefault
                // yields 0. A change from the initial 0 runs SelectYear_Callback, which loads that
                // year's weeks and sets SelectedWeek before the lines below do the same again with
                // the field manager.
                SelectedYear = _allYears.Where(y => y == DateTime.Now.Year).FirstOrDefault();
                weekManager.GetAllByYear(SelectedYear);
                if (weekManager.Success)
                {
                    _allWeeks = weekManager.DataList;
                    // Prefers the week flagged IsActual; if none is flagged, the last week of the
                    // list is used. An empty list gives null, which the setter ignores apart from
                    // the notification.
                    if (_allWeeks.Where(a => a.IsActual == true).FirstOrDefault() == null)
                        SelectedWeek = _allWeeks.LastOrDefault();
                    else
                        SelectedWeek = _allWeeks.Where(a => a.IsActual == true).FirstOrDefault();
                }

                Years = new ObservableCollection<int>(_allYears);
                Weeks = new ObservableCollection<UTIL_Week>(_allWeeks);

                // CreateCharts runs synchronously up to its first exchange-rate await and then
                // returns here. Its GetPayments and GetActualDebt calls happen before this point,
                // so companyManager's Success and Message below are read after those calls.
                CreateCharts(companiesData);

                if (!companyManager.Success)
                {
                    MessageBox.Show(companyManager.Message);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loading above leaves an empty company list for the view, and
                // the error text is shown.
                Companies = new ObservableCollection<Company>();
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// This is async void, so SeedData carries on once the first exchange-rate await yields,
        /// and its own catch shows any error as SeedData's does.
        /// Companies and Companies2 are assigned only after every company has been processed.
        /// </summary>
        public async void CreateCharts(List<Company> companies)
        {
            try
            {
                #region "Datos de grafico"
                // Both data sets are fetched once and then filtered per company inside the loop.
                List<CompanyChart> companyPaymentsChartData = companyManager.GetPayments();
                List<CompanyChart> companyDebtChartData = companyManager.GetActualDebt();
                #endregion
                foreach (var empresa in companies)
                {
                    var montoIngresosMXN = companyPaymentsChartData.Where(c => c.Id_Empresa == empresa.Id_Empresa).Select(c => c.TotalMXN);
                    var montoIngresosUSD = companyPaymentsChartData.Where(c => c.Id_Empresa == empresa.Id_Empresa).Select(c => c.TotalUSD);
                    // One axis label per distinct WeekNumber, in first-seen order; for rows with
                    // weeks 5, 5, 6 the labels are "Semana 5" and "Semana 6".
                    var semanas = companyPaymentsChartData.Where(c => c.Id_Empresa == empresa.Id_Empresa).GroupBy(c => c.WeekNumber).Select(g => g.First()).Select(c => $"Semana {c.WeekNumber}").ToList();

                    // A company with no debt row gets null here, and the chart later draws it as
                    // 0.
                    var montoDeudaActualMXN = companyDebtChartData.Where(c => c.Id_Empresa == empresa.Id_Empresa).FirstOrDefault()?.TotalMXN;
                    var montoDeudaActualUSD = companyDebtChartData.Where(c => c.Id_Empresa == empresa.Id_Empresa).FirstOrDefault()?.TotalUSD;

                    #region "Obtener deuda de ingresos y gastos"
                    // The exchange rate is requested again on every loop pass, and each call
                    // awaits before that company's customer data is read.
                    var dolar = await thirdPartyApiManager.GetExchangeRateAsync();

                    List<ClientDebt> Act_and_Deb = new List<ClientDebt>();
                    List<ClientDebt> Payment_Debt = new List<ClientDebt>();
                    // Only companies 1, 2, 3 and 7 map to a pair of codes for
                    // GetCustomerIncomeDebt. Any other company keeps two empty lists.
                    switch (empresa.Id_Empresa)
                    {
                        case 1:
                            Act_and_Deb = customerManager.GetCustomerIncomeDebt(11, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            Payment_Debt = customerManager.GetCustomerIncomeDebt(12, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            break;
                        case 2:
                            Act_and_Deb = customerManager.GetCustomerIncomeDebt(13, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            Payment_Debt = customerManager.GetCustomerIncomeDebt(14, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            break;
                        case 3:
                            Act_and_Deb = customerManager.GetCustomerIncomeDebt(15, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            Payment_Debt = customerManager.GetCustomerIncomeDebt(16, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            break;
                        case 7:
                            Act_and_Deb = customerManager.GetCustomerIncomeDebt(17, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            Payment_Debt = customerManager.GetCustomerIncomeDebt(18, false, dolar).OrderBy(c => c.SERVICETYPE).ToList();
                            break;
                    }
                    #endregion

                    // Crea la colección de series del gráfico
                    var chartSeries = new SeriesCollection
                        {
                            new LineSeries
                            {
                                // The payment lines get one point per matching payment row, in the
                                // order the rows came back.
                                Values = new ChartValues<double>(montoIngresosMXN),
                                Title="Pagos MXN",
                            },
                            new ColumnSeries
                            {
                                Values = new ChartValues<double> { 0, 0, 0, 0, 0, montoDeudaActualMXN??0 },
                                Title="Deuda actual MXN"
                            },
                            new LineSeries
                            {
                                Values = new ChartValues<double>(montoIngresosUSD),
                                Title="Pagos USD"
                            },
                            new ColumnSeries
                            {
                                Values = new ChartValues<double> { 0, 0, 0, 0, 0, montoDeudaActualUSD??0 },
                                Title="Deuda actual USD"
                            },
                        };

                    // Asigna los datos calculados
                    empresa.ChartSeries = chartSeries;

                    empresa.AxisLabels = semanas;
                    // Y values are shown as currency with two decimals, using the current
                    // culture's format.
                    empresa.YFormatter = value => value.ToString("C2");
                }
                // Companies with Id_Empresa up to 3 go to the first list and the rest to the
                // second; for example, 1, 2 and 3 go to Companies, and 4 and 7 go to Companies2.
                Companies = new ObservableCollection<Company>(companies.Where(c => c.Id_Empresa <= 3));
                Companies2 = new ObservableCollection<Company>(companies.Where(c => c.Id_Empresa > 3));
            }
            catch (Exception ex)
            {
                // An error part-way through the loop leaves both lists unassigned by the loop;
                // this clears only Companies.
                Companies = new ObservableCollection<Company>();
                MessageBox.Show(ex.Message);
            }
        }
        public void SelectYear_Callback()
        {
            // A local manager keeps the field used by SeedData untouched.
            UTIL_WeekManager weekManager = new UTIL_WeekManager();
            weekManager.GetAllByYear(SelectedYear);
            if (weekManager.Success)
            {
                _allWeeks = weekManager.DataList;
                // The week choice follows the same rule as SeedData: the IsActual week if there is
                // one, else the last week. Setting it can run SelectWeek_Callback when the Week_Id
                // changes.
                if (_allWeeks.Where(a => a.IsActual == true).FirstOrDefault() == null)
                    SelectedWeek = _allWeeks.LastOrDefault();
                else
                    SelectedWeek = _allWeeks.Where(a => a.IsActual == true).FirstOrDefault();
            }
            // Weeks is rebuilt even when the load fails, so it then shows the weeks from the
            // previous successful load.
            Weeks = new ObservableCollection<UTIL_Week>(_allWeeks);
        }
        public void SelectWeek_Callback()
        {
        }
        #endregion

        #region "Eventos"
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call lets properties be set in the constructor before any view
            // subscribes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
