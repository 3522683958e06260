/*
 * Builds the end-of-scenario checklist screen for one of two roles and hands the finished result
 * on. GenerateReport (driller) or GenerateReportSupervisor writes the header text, stores the
 * score and its maximum, and adds one ReportStep row for each heading or scored step read from the
 * matching checklist component. Each then either opens the name input panel or, when _isXapi is
 * set, goes straight on to AcceptFIO. AcceptFIO turns the stored rows into a text report and into
 * one LMS record per row, then gives the text to the desktop reporter chosen by the _isSupervisor
 * flag. SetScenarioMode has to run before AcceptFIO, because the mode string goes into both the
 * text and the LMS points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenarios
{
    public class Report : MonoBehaviour
    {
        [SerializeField] private ReportToDesktop _reportToDesktop;
        [SerializeField] private DrillingCheckList _checkList;
        [SerializeField] private Text totalPoints;
        [SerializeField] private GameObject _elementPrefab;
        [SerializeField] private Transform _parentForElements;
        [SerializeField] private Conditions _conditions;
        [SerializeField] private GameObject _backGround;
        [SerializeField] private GameObject _inputFIO;
        [SerializeField] private InputField _fio;
        [SerializeField] private Button _finishButton;
        [SerializeField] private Button _pauseButton;
        [SerializeField] private SupervisorCheckList _supervisorCheckList;
        /// <summary>
        /// When true, the name prompt is skipped and AcceptFIO is called at once, and AcceptFIO's
        /// name length check no longer applies.
        /// </summary>
        [SerializeField] private bool _isXapi;
        [SerializeField] private ReporterToLMS _reporterToLms;
        /// <summary>
        /// Rows in the order they were added; AcceptFIO walks this list to build both the text
        /// report and the LMS records.
        /// </summary>
        private List<ReportStep> _elements = new List<ReportStep>();
        /// <summary>
        /// Stays empty until SetScenarioMode is called; IsExam, the report text and the LMS points
        /// all read it.
        /// </summary>
        private string _scenarioMode = "";
        private float _points;
        /// <summary>
        /// Denominator of the percentage in AcceptFIO; it is only set inside the two GenerateReport
        /// methods.
        /// </summary>
        private float _maxPoints;
        /// <summary>
        /// Set only by GenerateReportSupervisor. It decides whether AcceptFIO sends the LMS report
        /// and which desktop method receives the text.
        /// </summary>
        private bool _isSupervisor;

        public float TotalPoints
        {
            get { return _points; }
        }

        public float MaxPoints
        {
            get { return _maxPoints; }
        }

        public string ScenarioMode
        {
            get { return _scenarioMode; }
        }

        public bool IsExam
        {
            get
            {
                // Exact, case-sensitive string match, so any other spelling of the mode counts as
                // not an exam.
                return _scenarioMode == "Экзамен";
            }
        }
        public void SetScenarioMode(string scenarioMode)
        {
            _scenarioMode = scenarioMode;
        }

        private void OnEnable()
        {
            // The background is shown each time the component is enabled; AcceptFIO also switches
            // it on again.
            _backGround.SetActive(true);
        }

        /// <summary>
        /// Headings pass an empty result and rely on the default isCorrect of true, so they reach
        /// the LMS as passed rows.
        /// </summary>
        private void AddNewElement(string title, string result, bool isCorrect = true)
        {
            var newStep = Instantiate(_elementPrefab, _parentForElements);
            // A clone takes the prefab's active state, so this call makes the row visible even if
            // the template object is kept inactive.
            newStep.SetActive(true);
            _elements.Add(newStep.GetComponent<ReportStep>());
            // Index Count - 1 is the component just added. If the prefab has no ReportStep,
            // GetComponent returns null and this call throws.
            _elements[_elements.Count - 1].GenerateReport(title, result, isCorrect);
        }

        /// <summary>
        /// Supervisor path: it pauses the application, locks the finish and pause buttons and sets
        /// the LMS role before any rows are added. The maximum is fixed at 88. isProval changes
        /// only the header wording and leaves the score as given.
        /// </summary>
        public void GenerateReportSupervisor(float totalPoints, bool isProval = false, string provalMessage = "")
        {
            _isSupervisor = true;
            // This global pause flag is set only on the supervisor path; GenerateReport does not
            // touch it.
            PauseApplication.IsApplicationPause = true;
            _reporterToLms.SetRole("Супервайзер");
            _finishButton.interactable = false;
            _pauseButton.interactable = false;
            _backGround.SetActive(true);
            _points = totalPoints;
            _maxPoints = 88f;
            if (isProval)
            {
                this.totalPoints.text = "Чек-лист супервайзера. ПРОВАЛ. " + provalMessage + " Экзамен НЕ сдан.";
                this.totalPoints.text += Environment.NewLine;
            }
            else
            {
                this.totalPoints.text = "Чек-лист супервайзера.";
                this.totalPoints.text += Environment.NewLine;
            }

            // With 70 points the header ends with "Получено 70 баллов из 88".
            this.totalPoints.text += String.Format("Получено {0} баллов из {1}", _points, _maxPoints);

            //подготовка к глушению
            AddNewElement("Подготовка к глушению.", string.Empty);
            AddNewElement("Расчет листа глушения.", 
                String.Format("Количество баллов: {0}/22,5.", _supervisorCheckList.DumpingList),
                (Math.Abs(_supervisorCheckList.DumpingList - 22.5f) < 0.1f));
            AddNewElement("Настройка нагнетательной линии насосов.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.DischargeLineValves),
                _supervisorCheckList.DischargeLineValves == 1);
            AddNewElement("Настройка дроссельного манифольда.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.ManifoldLineValves), 
                _supervisorCheckList.ManifoldLineValves == 1);

            //Цели указания для бригады
            AddNewElement("Целеуказания для бригады.", string.Empty);
            AddNewElement("Задание плотности раствора глушения.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.BrigadeInstructionDensity),
                _supervisorCheckList.BrigadeInstructionDensity == 1);
            AddNewElement("Задание номера насоса и скорости глушения.", 
                String.Format("Количество баллов: {0}/2.", _supervisorCheckList.BrigadeInstructionPump1),
                _supervisorCheckList.BrigadeInstructionPump1 == 2);
            AddNewElement("Задание MAASP.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.BrigadeInstructionMAASP),
                _supervisorCheckList.BrigadeInstructionMAASP == 1);
            AddNewElement("Задание шага увеличения скорости насоса.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.BrigadeInstructionPump2), 
                _supervisorCheckList.BrigadeInstructionPump2 == 1);
            AddNewElement("Задание параметров контролируемых при глушении.",
                String.Format("Количество баллов: {0}/1,5.", _supervisorCheckList.BrigadeInstructionControl), 
                _supervisorCheckList.BrigadeInstructionControl > 1f);

            //Подготовка к глушению
            AddNewElement("Подготовка к глушению.", string.Empty);
            AddNewElement("Задание плотности раствора глушения.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.SetLiquidDensity),
                _supervisorCheckList.SetLiquidDensity == 1);

            //Глушение
            AddNewElement("Глушение скважины.", string.Empty, true);
            // Adds up the first 20 entries of both arrays, so each array needs at least 20
            // elements. A row passes only when its sum is exactly 20: a sum of 19 shows 19/20 and
            // is marked failed.
            int plastPressurePoints = 0, weakPlastPressurePoints = 0;
            for (int i = 0; i < 20; i++)
            {
                plastPressurePoints += _supervisorCheckList._plastPressureControl[i];
                weakPlastPressurePoints += _supervisorCheckList._weakPlastPressureControl[i];
            }
            AddNewElement("Контроль давления на забое.", 
                String.Format("Количество баллов: {0}/20.", plastPressurePoints),
                plastPressurePoints == 20);
            AddNewElement("Контроль давления на слабый пласт.",
                String.Format("Количество баллов: {0}/20.", weakPlastPressurePoints),
                weakPlastPressurePoints == 20);

            //Реакция на внештатную ситуацию
            AddNewElement("Реакция на внештатную ситуацию.", string.Empty);
            AddNewElement("Выключение насоса.",
                String.Format("Количество баллов: {0}/2.", _supervisorCheckList.DisablePumpReaction),
                _supervisorCheckList.DisablePumpReaction == 2);
            AddNewElement("Закрытие коренной гидравлической задвижки.",
                String.Format("Количество баллов: {0}/2.", _supervisorCheckList.CloseValveReaction),
                _supervisorCheckList.CloseValveReaction == 2);
            AddNewElement("Принятие решения.",
                String.Format("Количество баллов: {0}/4.", _supervisorCheckList.MakeDecisionReaction), 
                _supervisorCheckList.MakeDecisionReaction == 4);

            //Отчет по глушению
            AddNewElement("Отчет по глушению.", string.Empty);
            AddNewElement("Выбор метода глушения.",
                String.Format("Количество баллов: {0}/1.", _supervisorCheckList.ChooseMethod), 
                _supervisorCheckList.ChooseMethod == 1);
            AddNewElement("Заполнение давлений.",
                String.Format("Количество баллов: {0}/2.", _supervisorCheckList.InputPressures),
                _supervisorCheckList.InputPressures == 2);
            AddNewElement("Выводы по глушению.",
                String.Format("Количество баллов: {0}/5.", _supervisorCheckList.Conclusion),
                _supervisorCheckList.Conclusion == 5);
            // Without xAPI the method stops here with the name panel open. The report is only
            // finished when AcceptFIO is called next.
            if (!_isXapi)
            {
                _inputFIO.SetActive(true);
                return;
            }
            AcceptFIO();
        }

        /// <summary>
        /// Driller path: the maximum depends on _conditions.CloseParameter, 67.5 for Жесткий and
        /// 68.5 for anything else. Unlike the supervisor path, it does not pause or lock buttons
        /// and does not change _isSupervisor.
        /// </summary>
        public void GenerateReport(float totalPoints, bool proval, string provalMessage = "")
        {
            if (_conditions.CloseParameter == (int)CloseParameter.Жесткий)
            {
                _maxPoints = 67.5f;
            }
            else
            {
                _maxPoints = 68.5f;
            }
            if (proval)
            {
                this.totalPoints.text = "Чек-лист бурильщика. ПРОВАЛ. " + provalMessage + " Экзамен НЕ сдан.";
                this.totalPoints.text += Environment.NewLine;
            }
            else
            {
                this.totalPoints.text = "Чек-лист бурильщика.";
                this.totalPoints.text += Environment.NewLine;
            }
            // The role is set after the header is built. The order does not matter, because
            // nothing reaches the LMS until AcceptFIO.
            _reporterToLms.SetRole("Бурильщик");
            _points = totalPoints;
            this.totalPoints.text += String.Format("Получено {0} баллов из {1}", totalPoints, _maxPoints);
            AddNewElement("Подготовка к бурению.", string.Empty);
            // Two sub-scores are shown as one row that passes only on a total of 2. For example, 1
            // + 1 passes, while 1 + 0 shows 1/2 and fails.
            AddNewElement("Настройка нагнетательной линии насосов.", 
                String.Format("Количество баллов: {0}/2.", _checkList.DischargeLine1 + _checkList.DischargeLine2), 
                _checkList.DischargeLine1 + _checkList.DischargeLine2 == 2);
            AddNewElement("Настройка дроссельного манифольда.", 
                String.Format("Количество баллов: {0}/1.", _checkList.ManifoldLine), 
                _checkList.ManifoldLine == 1);
            AddNewElement("Настройка положения дросселя.", 
                String.Format("Количество баллов: {0}/1.", _checkList.ThrottlePosition), 
                _checkList.ThrottlePosition == 1);
            // Float scores are compared with a 0.1 tolerance instead of ==. A value of 1.95
            // passes, while 1.5 fails.
            AddNewElement("Настройка давлений в системе ПВО.", 
                String.Format("Количество баллов: {0}/2.", _checkList.PressurePVO),
                (Math.Abs(_checkList.PressurePVO - 2f) < 0.1));

            // Five separate scores are summed into one row with 2.5 as the target. The tolerance
            // below absorbs rounding in the float sum of fractional parts.
            float pvoPoints = _checkList.PVOPug + _checkList.PVOPPGTrub
                + _checkList.PVOPPGGluh + _checkList.PVOValve1 + _checkList.PVOValve2;

            AddNewElement("Настройка ПВО.", 
                String.Format("Количество баллов: {0}/2,5.", pvoPoints), 
                (Math.Abs(pvoPoints - 2.5f) < 0.1f));

            AddNewElement("Прокачка насосов.", 
                String.Format("Количество баллов: {0}/2.", _checkList.Pump1 + _checkList.Pump2),
                _checkList.Pump1 + _checkList.Pump2 == 2);
            AddNewElement("Установка сигнализаций и бурение.", string.Empty);
            AddNewElement("Установка сигнализации на выходной поток.", 
                String.Format("Количество баллов: {0}/2.", _checkList.SolutionSpeedSignal), 
                _checkList.SolutionSpeedSignal == 2);
            AddNewElement("Обнуление уровня в приемных емкостях.", 
                String.Format("Количество баллов: {0}/1.", _checkList.ResetLevel), 
                _checkList.ResetLevel == 1);
            AddNewElement("Установка сигнализации на уровень в приемных емкостях.", 
                String.Format("Количество баллов: {0}/2.", _checkList.SolutionLevelSignal), 
                _checkList.SolutionLevelSignal == 2);
            AddNewElement("Запуск ротора.", 
                String.Format("Количество баллов: {0}/2.", _checkList.RotorStep3), 
                _checkList.RotorStep3 == 2);
            AddNewElement("Создание осевой нагрузки.",
                String.Format("Количество баллов: {0}/2.", _checkList.AxialLoadStep3),
                _checkList.AxialLoadStep3 == 2);
            AddNewElement("Включение регулятора нагрузки.", 
                String.Format("Количество баллов: {0}/2.", _checkList.RNDStep3), 
                _checkList.RNDStep3 == 2);
            // RegistrationParametres is read again for the second drilling section, so the same
            // value appears in two rows.
            AddNewElement("Контроль параметров режима бурения.", 
                String.Format("Количество баллов: {0}/4.", _checkList.RegistrationParametres), 
                (Math.Abs(_checkList.RegistrationParametres - 4f) < 0.1f));
            AddNewElement("Фиксация косвенного признака ГНВП.", string.Empty);
            AddNewElement("Подрыв долота от забоя до уровня бурового ключа.", 
                String.Format("Количество баллов: {0}/1.", _checkList.AxialLoadStep5), 
                _checkList.AxialLoadStep5 == 1);
            AddNewElement("Выключение привода ротора.", 
                String.Format("Количество баллов: {0}/1.", _checkList.RotorStep5), 
                _checkList.RotorStep5 == 1);
            AddNewElement("Выключение насосов:", 
                String.Format("Количество баллов: {0}/1.", _checkList.PumpsStep5), 
                _checkList.PumpsStep5 == 1);
            AddNewElement("Ожидание снижения выходного потока до нуля.", 
                String.Format("Количество баллов: {0}/1.", _checkList.WaitStep5), 
                _checkList.WaitStep5 == 1);
            AddNewElement("Доклад супервайзеру.", string.Empty);
            AddNewElement("Доклад о косвенном признаке.", 
                String.Format("Количество баллов: {0}/2.", _checkList.IndirectStep6 + _checkList.IndirectParametresStep6), 
                _checkList.IndirectStep6 + _checkList.IndirectParametresStep6 == 2);
            AddNewElement("Доклад по технологическому отстою.", 
                String.Format("Количество баллов: {0}/1.", _checkList.NotGNVPStep6), 
                _checkList.NotGNVPStep6 == 1);
            AddNewElement("Подача отчета.",
                String.Format("Количество баллов: {0}/1.", _checkList.SendReportStep6), 
                _checkList.SendReportStep6 == 1);
            AddNewElement("Продолжение бурения.", string.Empty);
            AddNewElement("Запуск насосов.",
                String.Format("Количество баллов: {0}/2.", _checkList.PumpsStep7), 
                _checkList.PumpsStep7 == 2);
            AddNewElement("Запуск ротора.", 
                String.Format("Количество баллов: {0}/2.", _checkList.RotorStep7), 
                _checkList.RotorStep7 == 2);
            AddNewElement("Создание осевой нагрузки.", 
                String.Format("Количество баллов: {0}/2.", _checkList.AxialLoadStep7), 
                _checkList.AxialLoadStep7 == 2);
            AddNewElement("Включение регулятора нагрузки.", 
                String.Format("Количество баллов: {0}/2.", _checkList.RNDStep7), 
                _checkList.RNDStep7 == 2);
            AddNewElement("Контроль параметров режима бурения.", 
                String.Format("Количество баллов: {0}/4.", _checkList.RegistrationParametres), 
                (Math.Abs(_checkList.RegistrationParametres - 4f) < 0.1f));
            AddNewElement("Фиксация прямого признака ГНВП.", string.Empty);
            AddNewElement("Подача команды ВЫБРОС.", 
                String.Format("Количество баллов: {0}/2.", _checkList.BlowOutStep8), 
                _checkList.BlowOutStep8 == 2);
            AddNewElement("Подрыв долота от забоя до уровня бурового ключа.", 
                String.Format("Количество баллов: {0}/1.", _checkList.AxialLoadStep8), 
                _checkList.AxialLoadStep8 == 1);
            AddNewElement("Выключение привода ротора.", 
                String.Format("Количество баллов: {0}/1.", _checkList.RotorStep8), 
                _checkList.RotorStep8 == 1);
            AddNewElement("Выключение насосов.", 
                String.Format("Количество баллов: {0}/1.", _checkList.PumpsStep8), 
                _checkList.PumpsStep8 == 1);
            AddNewElement("Герметизация скважины.", string.Empty);
            AddNewElement("Попытка активации ПУГа.",
                String.Format("Количество баллов: {0}/1.", _checkList.PUGStep10), 
                _checkList.PUGStep10 == 1);
            AddNewElement("Попытка активации трубного ППГ.", 
                String.Format("Количество баллов: {0}/1.", _checkList.PPGTrubStep10), 
                _checkList.PPGTrubStep10 == 1);
            AddNewElement("Открытие коренной гидрозадвижки", 
                String.Format("Количество баллов: {0}/1.", _checkList.ValveStep10), 
                _checkList.ValveStep10 == 1);
            // This row exists only for Мягкий, so the number of rows, and of LMS records, depends
            // on the close mode.
            if (_conditions.CloseParameter == (int)CloseParameter.Мягкий)
            {
                AddNewElement("Закрытие дросселя.", 
                    String.Format("Количество баллов:{0}/1.", _checkList.ThrottleStep10), 
                    _checkList.ThrottleStep10 == 1);
            }
            
            // Passes when the value is within 0.1 of 6. For example, 5.95 passes and 5 fails.
            AddNewElement("Регистрация давлений.", 
                String.Format("Количество баллов: {0}/6.", _checkList.RegistrationPressures),
                (Math.Abs(_checkList.RegistrationPressures - 6f) < 0.1f));
            AddNewElement("Доклад супервайзеру.", string.Empty);
            AddNewElement("Ввод расхода на выходе из скважины.", 
                String.Format("Количество баллов: {0}/1.", _checkList.FluidSpeedStep12), 
                _checkList.FluidSpeedStep12 == 1);
            AddNewElement("Ввод объема притока.", 
                String.Format("Количество баллов: {0}/1.", _checkList.FluidVolumeStep12), 
                _checkList.FluidVolumeStep12 == 1);
            AddNewElement("Ввод времени начала ГНВП.", 
                String.Format("Количество баллов: {0}/1.", _checkList.TimeStep12), 
                _checkList.TimeStep12 == 1);
            AddNewElement("Ввод глубины скважины на момент начала ГНВП и выбор метода закрытия.", 
                String.Format("Количество баллов: {0}/1.", _checkList.WellDepthStep12), 
                _checkList.WellDepthStep12 == 1);
            AddNewElement("Ввод давления стабилизации в трубах и выбор метода закрытия.", 
                String.Format("Количество баллов: {0}/1.", _checkList.PTrubStep12), 
                _checkList.PTrubStep12 == 1);
            AddNewElement("Ввод давления стабилизации в кольцевом пространстве и выбор метода закрытия.",
                String.Format("Количество баллов: {0}/1.", _checkList.PZatrubStep12),
                _checkList.PZatrubStep12 == 1);
            AddNewElement("Ввод плотности бурового раствора и выбор метода закрытия.",
                String.Format("Количество баллов: {0}/1.", _checkList.FluidDensityStep12),
                _checkList.FluidDensityStep12 == 1);
            AddNewElement("Подача отчета.", 
                String.Format("Количество баллов: {0}/1.", _checkList.ReportSendedStep12), 
                _checkList.ReportSendedStep12 == 1);
            if (!_isXapi)
            {
                _inputFIO.SetActive(true);
                return;
            }
            AcceptFIO();
        }

        /// <summary>
        /// Finishes the report. It is called directly in xAPI mode, and otherwise once a name has
        /// been entered.
        /// </summary>
        public void AcceptFIO()
        {
            // A name shorter than 3 characters, such as two letters, returns at once and leaves
            // the panel open. In xAPI mode even an empty name is accepted.
            if (_fio.text.Length < 3 && !_isXapi)
            {
                return;
            }
            _inputFIO.SetActive(false);
            _backGround.SetActive(true);
            // Reactivates this object and its background in case they were hidden while the name
            // panel was shown.
            gameObject.SetActive(true);
            // The text starts with the header, followed by the scenario mode line and then every
            // row in order.
            var reportText = totalPoints.text + Environment.NewLine;
            reportText += "Режим прохождения сценария: " + _scenarioMode + Environment.NewLine;
            foreach (var step in _elements)
            {
                reportText += step.SendResult();
                // The timestamp is taken when the row is sent, not when the step was done. Both
                // time fields get the same string, written as year-month-day, then
                // hour:minute:second and a trailing space.
                var timeStamp = DateTime.Now.ToString("yyyy-MM-dd\\ HH:mm:ss\\ ");
                // Every row becomes one LMS record with a fresh GUID, including the headings.
                // completed is always 1 and passed comes from the row's IsStepCorrect.
                ReportStorageStepClass dataToReport = new ReportStorageStepClass()
                {
                    guid_id = Guid.NewGuid().ToString(),
                    definition_description = step.SendResultForXAPI(),
                    datatime_real = timeStamp,
                    datatime_simulation = timeStamp,
                    type = "CheckList parameter",
                    completed = 1,
                    passed = step.IsStepCorrect ? 1 : 0,
                    categoty = ""
                };
                _reporterToLms.AddDataToReport(dataToReport);
            }
            // Points, maximum and mode go to the LMS for both roles, but only the driller path
            // calls SendReport here.
            _reporterToLms.SetPoints(_maxPoints, _points, _scenarioMode);
            if (!_isSupervisor)
                _reporterToLms.SendReport();
            // The percentage is rounded to an integer. For example, 60 of 68.5 gives 6000 / 68.5 =
            // 87.59, which is written as 88%.
            reportText += Environment.NewLine + "Результат выполнения: "+ Mathf.RoundToInt((_points*100)/_maxPoints) + "%";
            reportText += Environment.NewLine;
            // The desktop method is chosen by role. _fio.text is passed even when xAPI skipped the
            // prompt, so it may be empty.
            if (!_isSupervisor)
            {
                _reportToDesktop.SendReportToDesktop(reportText, _fio.text, _isXapi);
            }
            else
            {
                _reportToDesktop.SendReportToDesktopSupervisor(reportText, _fio.text, _isXapi);
            }
        }
    }
}
