/*
 * Runs Eco end to end through EcoApp: every test starts a fresh program, drives it with text
 * commands such as press, slider, frames, screen and key, and reads values off the printed screen.
 * The expected figures follow from the default inputs checked in the slider test: price 30.0, 0.04
 * and 16 hours a day, with EcoLine 25-6 selected. calculate runs 100 frames after pressing
 * calculate, more than the 45 + 60 the animation test needs before the final values show. Screen
 * sizes decide the layout, and the view positions printed as ItemView and CalcView move by one
 * screen width.
 */
using System;
using System.IO;
using System.Threading;
using Eco.XML;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Eco
{
    public class EcoTests
    {
        /// <summary>
        /// Prefix of the cost value lines of EcoLine 25-6; Value matches any printed path ending in
        /// it.
        /// </summary>
        private const string VALUES = "EcoLine 25-6/Cost/Values/";

        private static void calculate()
        {
            EcoApp.Run("press CalcBtn", "frames 100");
        }

        [Fact]
        public void LoadingSwitchesToMainInTheSystemOrForcedLanguage()
        {
            // With no forced language in content.xml, the German system culture picks the German
            // title.
            EcoApp.Start("de-DE");
            Assert.Equal("Main", SceneManager.ActiveSceneName);
            Assert.Null(GameObject.Find("Loading"));
            Assert.Equal("Eco-Check", EcoApp.Value("Content/Title"));

            // A copy of StreamingAssets under a new data path lets content.xml be edited while the
            // program's own files stay as they are.
            string data = Path.Combine(Workspace.Root, "forced");
            Directory.CreateDirectory(data + "/StreamingAssets");
            foreach (string file in Directory.GetFiles(EcoApp.ProgramData + "/StreamingAssets", "*", SearchOption.AllDirectories))
            {
                // The part after ProgramData/StreamingAssets is kept, so subfolders are copied to
                // the same place below the copy.
                string target = data + "/StreamingAssets" + file.Substring(EcoApp.ProgramData.Length + "/StreamingAssets".Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // Setting forcedLanguage to fr_FR must override the de-DE culture passed in the next
            // start.
            File.WriteAllText(data + "/StreamingAssets/content.xml", File.ReadAllText(data + "/StreamingAssets/content.xml").Replace("forcedLanguage=\"\"", "forcedLanguage=\"fr_FR\""));
            EcoApp.Start("de-DE", data);
            Assert.Equal("Éco-check", EcoApp.Value("Content/Title"));
            Assert.Equal("Calculer", EcoApp.Value("CalcBtn/Text"));
        }

        [Fact]
        public void SlidersShowTheirLabelsFormattedValuesAndSnapToCustomSteps()
        {
            EcoApp.Start();
            Assert.Equal("How much does an eco pump save?", EcoApp.Value("Content/Subtitle"));
            Assert.Equal("Electricity price", EcoApp.Value("price/Title"));
            Assert.Equal("Hours per day", EcoApp.Value("runtime_hours/Note"));
            Assert.Equal("30.0", EcoApp.Value("price/Value"));
            Assert.Equal("0.04", EcoApp.Value("power/Value"));
            Assert.Equal("16", EcoApp.Value("runtime_hours/Value"));

            // 0.055 snaps to 0.06 in both slider and label, and 30 hours is clamped to 24.
            EcoApp.Run("slider power 0.055", "slider runtime_hours 30");
            Assert.Equal("0.06", EcoApp.Value("power/Slider"));
            Assert.Equal("0.06", EcoApp.Value("power/Value"));
            Assert.Equal("24", EcoApp.Value("runtime_hours/Value"));

            // Restarting in German prints the same values with a decimal comma.
            EcoApp.Start("de-DE");
            Assert.Equal("30,0", EcoApp.Value("price/Value"));
            Assert.Equal("0,04", EcoApp.Value("power/Value"));
        }

        [Fact]
        public void CalculateAnimatesTheSavingsOfTheEcoPump()
        {
            EcoApp.Start();
            // After 45 frames the animation shows a value between 1 and 253, short of the final
            // 254.
            EcoApp.Run("press CalcBtn", "frames 45");
            int halfway = int.Parse(EcoApp.Value(VALUES + "PowerYearExisting").Split(' ')[0]);
            Assert.InRange(halfway, 1, 253);

            // After 105 frames in all ItemView sits at 0 and CalcView at -1920, one default screen
            // width to the left.
            EcoApp.Run("frames 60");
            Assert.Equal("0", EcoApp.Value("ItemView"));
            Assert.Equal("-1920", EcoApp.Value("CalcView"));
            Assert.Equal("254 kWh/year", EcoApp.Value(VALUES + "PowerYearExisting"));
            Assert.Equal("85 kWh/year", EcoApp.Value(VALUES + "PowerYearEco"));
            Assert.Equal("76 €/year", EcoApp.Value(VALUES + "MoneyYearExisting"));
            Assert.Equal("26 €/year", EcoApp.Value(VALUES + "MoneyYearEco"));
            Assert.Equal("16 h/day", EcoApp.Value(VALUES + "HoursDayExisting"));
            Assert.Equal("17.3 h/day", EcoApp.Value(VALUES + "HoursDayEco"));
            // Savings need not equal differences of the rounded lines above: 254 − 85 is 169, but
            // 168 is shown.
            Assert.Equal("168 kWh/year", EcoApp.Value(VALUES + "PowerYearSaving"));
            Assert.Equal("51 €/year", EcoApp.Value(VALUES + "MoneyYearSaving"));
            Assert.Equal("66 %", EcoApp.Value(VALUES + "TotalSaving"));
            Assert.Equal("26 db(A)", EcoApp.Value(VALUES + "NoiseLevel"));
            Assert.Equal("5.7 years", EcoApp.Value(VALUES + "PayBack"));
            Assert.Equal("26", EcoApp.Value(VALUES + "CostSliderEco"));
            Assert.Equal("3000", EcoApp.Value("DisplayImg/NText"));
        }

        [Fact]
        public void APriceOfZeroIsRefused()
        {
            EcoApp.Start();
            // With a price of 0 the calculation is refused: the item view stays, the values show
            // only their unit and the display stays at 0.
            EcoApp.Run("slider price 0", "press CalcBtn", "frames 100");
            Assert.Equal("0", EcoApp.Value("ItemView"));
            Assert.Equal("kWh/year", EcoApp.Value(VALUES + "PowerYearEco"));
            Assert.Equal("0", EcoApp.Value("DisplayImg/NText"));

            // A fixed-speed display shows the P of a speed row even before any calculation.
            EcoApp.Run("press EcoLine 25-4", "frames 2");
            // No exception may be raised while the display reads its values without a calculation.
            Assert.Empty(Engine.Exceptions);
            Assert.Equal("EcoLine 25-4", EcoApp.Value("EcoLine 25-4/Title"));
        }

        [Fact]
        public void TheCalculationNeedsAComparisonPumpAndReadsItsRowLazily()
        {
            EcoApp.Start();
            EcoItemElement pump = EcoContentXMLParser.Instance.ItemList.Find(e => e.Id == "EcoLine 25-6");
            EcoCalculation calc = new EcoCalculation(pump);
            // The only difference between these two calls is the second argument, and 0 there
            // makes getInputs refuse.
            Assert.False(calc.getInputs(30, 0, 16, 8));
            Assert.True(calc.getInputs(30, 0.04f, 16, 8));
            Assert.Equal(26, calc.getNoise());

            // A fresh instance checks that these results do not depend on getNoise having run
            // first.
            calc = new EcoCalculation(pump);
            calc.getInputs(30, 0.04f, 16, 8);
            // 17.33 to two decimals, printed as 17.3 h/day in the animation test.
            Assert.Equal(17.33f, calc.runningTimeDayEcoPump(), 2);
            Assert.Equal(3000, calc.RotationSpeed);
        }

        [Fact]
        public void TheMenuSelectsPumpsAndScrolls()
        {
            EcoApp.Start();
            calculate();
            Assert.True(EcoApp.Find<EcoMenuItem>("EcoLine 25-6").Selected);
            Assert.Equal("EcoLine 15-4", EcoApp.Value("Menu/EcoLine 15-4/Title"));
            // At the default width the menu prints EcoLine 15-4 but not EcoLine 32-8.
            Assert.Null(EcoApp.Value("Menu/EcoLine 32-8/Title"));

            EcoApp.Run("press EcoLine 25-4", "frames 100");
            Assert.True(EcoApp.Open("Items/EcoLine 25-4"));
            Assert.False(EcoApp.Open("Items/EcoLine 25-6"));
            Assert.False(EcoApp.Find<EcoMenuItem>("EcoLine 25-6").Selected);
            Assert.Equal("88 kWh/year", EcoApp.Value("EcoLine 25-4/Cost/Values/PowerYearEco"));

            // At the default width no scroll button is active; at 600 wide only MoreRight is.
            Assert.Null(EcoApp.Find<Button>("MoreRight"));
            EcoApp.Run("screen 600 768");
            Assert.Null(EcoApp.Find<Button>("MoreLeft"));
            EcoApp.Run("press MoreRight");
            // One press moves the menu by one item plus one gap, 162.8 + 15 = 177.8, after which
            // no further right scroll is offered.
            Assert.Equal(-177.8f, GameObject.Find("Menu").transform.localPosition.x, 3);
            Assert.Null(EcoApp.Find<Button>("MoreRight"));
            EcoApp.Run("press MoreLeft");
            Assert.Equal(0f, GameObject.Find("Menu").transform.localPosition.x, 3);
        }

        [Fact]
        public void TheSpeedDisplayStepsThroughTheSpeedTable()
        {
            EcoApp.Start();
            calculate();
            Assert.Equal("LED", EcoApp.Value("N2Btn/LED"));
            EcoApp.Run("press DisplayInfoBtn");
            // After calculating, N2 is lit and the display starts at 3000, as in the animation
            // test.
            Assert.Equal("P  20", EcoApp.Value("DisplayImg/PText"));

            // Four up presses go from 3000 to 4000, steps of 250; a fifth finds no higher speed
            // and opens the popup.
            EcoApp.Run("press UpBtn", "press UpBtn", "press UpBtn", "press UpBtn");
            Assert.Equal("4000", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("LED", EcoApp.Value("N3Btn/LED"));
            Assert.False(EcoApp.Open("PopUp"));
            EcoApp.Run("press UpBtn");
            Assert.True(EcoApp.Open("PopUp"));
            Assert.NotNull(EcoApp.Value("PopUp/NoMoreText"));
            EcoApp.Run("press PopUpCloseBtn");
            Assert.False(EcoApp.Open("PopUp"));

            // Eight down presses from 4000 reach 2000 in the same 250 steps; a ninth stays there
            // and shows the no-lower message instead.
            for (int i = 0; i < 8; i++) EcoApp.Run("press DownBtn");
            Assert.Equal("2000", EcoApp.Value("DisplayImg/NText"));
            EcoApp.Run("press DownBtn");
            Assert.Equal("2000", EcoApp.Value("DisplayImg/NText"));
            Assert.Null(EcoApp.Value("PopUp/NoMoreText"));
            Assert.StartsWith("No lower speed", EcoApp.Value("PopUp/NoLowerText"));

            // The N buttons jump to fixed speeds, 2250 for N1 and 4000 for N3, and move the lit
            // LED with them.
            EcoApp.Run("press N1Btn");
            Assert.Equal("2250", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("LED", EcoApp.Value("N1Btn/LED"));
            Assert.Null(EcoApp.Value("N2Btn/LED"));
            EcoApp.Run("press N3Btn");
            Assert.Equal("4000", EcoApp.Value("DisplayImg/NText"));
        }

        [Fact]
        public void DisplayThreeCyclesTheSuggestedSpeedsWithP()
        {
            EcoApp.Start();
            calculate();
            // EcoLine 25-4 first shows its n2 speed 3000 with P 18.
            EcoApp.Run("press EcoLine 25-4", "frames 2");
            Assert.Equal("3000", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("18", EcoApp.Value("DisplayImg/PText"));

            // NextNBtn cycles n2, n3, n1, each with its own P, and PrevNBtn walks back the same
            // way.
            EcoApp.Run("press NextNBtn");
            Assert.Equal("3750", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("n3", EcoApp.Value("DisplayImg/NLabel"));
            Assert.Equal("32", EcoApp.Value("DisplayImg/PText"));
            EcoApp.Run("press NextNBtn");
            Assert.Equal("2500", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("n1", EcoApp.Value("DisplayImg/NLabel"));
            EcoApp.Run("press PrevNBtn");
            Assert.Equal("3750", EcoApp.Value("DisplayImg/NText"));
            EcoApp.Run("press PrevNBtn");
            Assert.Equal("3000", EcoApp.Value("DisplayImg/NText"));
            Assert.Equal("n2", EcoApp.Value("DisplayImg/NLabel"));
        }

        [Fact]
        public void NoSavingPopupAndNotEnoughPowerOverlay()
        {
            EcoApp.Start();
            calculate();
            // At the default 16 hours a day EcoLine 15-4 shows the NoOpt overlay instead of its
            // cost values, and the overlay text names the pump.
            EcoApp.Run("press EcoLine 15-4", "frames 2");
            Assert.Equal("1", EcoApp.Value("EcoLine 15-4/NoOpt"));
            Assert.Equal("0", EcoApp.Value("EcoLine 15-4/Cost/Values"));
            Assert.Contains("EcoLine 15-4", EcoApp.Find<TextMeshProUGUI>("NoOpt").text);

            // At 8 hours a day the same pump opens a popup with NoMoreText instead, and NoOpt
            // stays hidden.
            EcoApp.Start();
            EcoApp.Run("slider runtime_hours 8");
            calculate();
            EcoApp.Run("press EcoLine 15-4", "frames 2");
            Assert.True(EcoApp.Open("PopUp"));
            Assert.NotNull(EcoApp.Value("EcoLine 15-4/PopUp/NoMoreText"));
            Assert.Equal("0", EcoApp.Value("EcoLine 15-4/NoOpt"));
            EcoApp.Run("press PopUpCloseBtn");
            Assert.False(EcoApp.Open("PopUp"));
        }

        [Fact]
        public void CostAndInfoToggleWithTechDataAndMaterialsTables()
        {
            EcoApp.Start();
            calculate();
            // Info replaces Cost, and the active button takes the dark colour while the other
            // takes the light one.
            EcoApp.Run("press InfoBtn");
            Assert.Equal("0", EcoApp.Value("EcoLine 25-6/Cost"));
            Assert.Equal("1", EcoApp.Value("EcoLine 25-6/InfoPanel"));
            Assert.Equal(new Color32(0, 20, 100, 255), (Color32)EcoApp.Find<Image>("InfoBtn").color);
            Assert.Equal(new Color32(240, 240, 240, 255), (Color32)EcoApp.Find<Image>("CostBtn").color);
            // Screen output escapes newlines, so each table row ends in a literal \n.
            Assert.Equal("Max. head\\nMax. flow rate\\nPower input P1\\nMains voltage\\n", EcoApp.Value("TechData/TablePrefab/Keys"));
            Assert.StartsWith("6 m\\n3.2 m³/h\\n", EcoApp.Value("TechData/TablePrefab/Values"));
            Assert.Equal("Pump housing\\nImpeller\\nShaft\\n", EcoApp.Value("Materials/TablePrefab/Keys"));

            EcoApp.Run("press CostBtn");
            Assert.Equal("1", EcoApp.Value("EcoLine 25-6/Cost"));
            Assert.Equal("0", EcoApp.Value("EcoLine 25-6/InfoPanel"));
        }

        [Fact]
        public void OverlaysOpenAndCloseAndBackReturnsToTheCalcView()
        {
            EcoApp.Start();
            calculate();
            // Two overlays in turn: closing the calculation basis and then opening the item
            // privacy panel.
            EcoApp.Run("press BaseBtn");
            Assert.True(EcoApp.Open("CalcBase"));
            Assert.Equal("Calculation basis", EcoApp.Value("CalcBase/Panel/Title"));
            EcoApp.Run("press CloseCalcBaseBtn", "press PrivacyBtnItem");
            Assert.False(EcoApp.Open("CalcBase"));
            Assert.True(EcoApp.Open("PrivacyItem"));
            Assert.NotEmpty(EcoApp.Value("PrivacyItem/Panel/Info"));
            // Back needs 60 frames to slide: CalcView returns to 0 and ItemView to one default
            // width, 1920.
            EcoApp.Run("press ClosePrivacyItemBtn", "press BackBtn", "frames 60");
            Assert.False(EcoApp.Open("PrivacyItem"));
            Assert.Equal("0", EcoApp.Value("CalcView"));
            Assert.Equal("1920", EcoApp.Value("ItemView"));
            EcoApp.Run("press PrivacyBtnCalc");
            Assert.True(EcoApp.Open("PrivacyCalc"));
            EcoApp.Run("press ClosePrivacyCalcBtn");
            Assert.False(EcoApp.Open("PrivacyCalc"));
        }

        [Fact]
        public void LogoAndWebsiteOpenTheirLinks()
        {
            EcoApp.Start();
            // The logo link is followed even with the privacy overlay open; after calculating, the
            // website button opens the selected pump's page.
            EcoApp.Run("press PrivacyBtnCalc", "press LogoBtn");
            Assert.Equal("https://www.example.com/", Application.LastOpenedUrl);
            EcoApp.Run("press ClosePrivacyCalcBtn");
            calculate();
            EcoApp.Run("press WebsiteBtn");
            Assert.Equal("https://www.example.com/ecoline-25-6", Application.LastOpenedUrl);
        }

        [Fact]
        public void EmailWritesTheScreenshotAndOpensTheDataFolder()
        {
            EcoApp.Start();
            Assert.False(EcoApp.Open("MailPopUp"));
            // A script named explorer.exe, put first on PATH, records the argument it is started
            // with, so the folder opening can be checked.
            string bin = Path.Combine(Workspace.Root, "bin");
            string opened = Path.Combine(Workspace.Root, "opened.txt");
            string shot = EcoApp.ProgramData + "/ECOCHECK.png";
            File.Delete(opened);
            File.Delete(shot);
            // The script writes a .tmp file and renames it, so the poll below never reads
            // half-written text.
            Workspace.Write("bin/explorer.exe", "#!/bin/sh\nprintf '%s' \"$1\" > " + opened + ".tmp && mv " + opened + ".tmp " + opened + "\n");
            File.SetUnixFileMode("bin/explorer.exe", UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is restored in finally even if the press throws.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                calculate();
                EcoApp.Run("press EmailBtn");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            byte[] png = File.ReadAllBytes(shot);
            // The first four bytes of the written screenshot must match a fixed file header.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
            // Polls up to 100 × 50 ms, because the script runs in its own process.
            for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(50);
            // The argument is "/root," and then the data folder written with backslashes.
            Assert.Equal("/root," + EcoApp.ProgramData.Replace("/", "\\"), File.ReadAllText(opened).Trim());
            Assert.True(EcoApp.Open("MailPopUp"));
            EcoApp.Run("press CloseMailBtn");
            Assert.False(EcoApp.Open("MailPopUp"));
        }

        [Fact]
        public void EscapeQuits()
        {
            EcoApp.Start();
            Assert.False(Engine.QuitRequested);
            // The Escape key only sets the quit request.
            EcoApp.Run("key Escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheLayoutFollowsTheScreenSize()
        {
            EcoApp.Start();
            // At 1280×800 the content is 1220×900, price's width is 900 × 575 / 544, about 951.29,
            // the title font is 51 and the sliders sit 107 apart.
            EcoApp.Run("screen 1280 800");
            Assert.Equal(new Vector2(1220, 900), GameObject.Find("Content").GetComponent<RectTransform>().sizeDelta);
            GameObject price = GameObject.Find("price"), power = GameObject.Find("power");
            Assert.Equal(900f * 575f / 544f, price.GetComponent<RectTransform>().sizeDelta.x, 2);
            Assert.Equal(51f, EcoApp.Find<TextMeshProUGUI>("Title").fontSize);
            Assert.Equal(price.transform.localPosition.y - 107f, power.transform.localPosition.y, 2);
            // ItemView sits one screen width right, 1280 here, and the calculation basis panel
            // fills the screen.
            Assert.Equal("1280", EcoApp.Value("ItemView"));
            Assert.Equal(new Vector2(1280, 800), EcoApp.Find<EcoMainSceneController>("Canvas").calcBaseContainer.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta);
            // Three menu items of 162.8 and two gaps of 15 give 518.4.
            Assert.Equal(3 * 162.8f + 2 * 15f, GameObject.Find("Menu").GetComponent<RectTransform>().sizeDelta.x, 2);

            EcoApp.Run("screen 1024 1080");
            // At 1024 wide price is 964, the same 60 margin as 1280 − 1220.
            Assert.Equal(964f, price.GetComponent<RectTransform>().sizeDelta.x);

            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            // Error output is captured and restored in finally; an 800×600 screen must be refused
            // with a message there.
            Console.SetError(errors);
            try
            {
                EcoApp.Run("screen 800 600");
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("w and h to small!", errors.ToString());

            calculate();
            TextMeshProUGUI keys = EcoApp.Find<EcoTable>("TablePrefab").keys;
            // Each table is exactly as tall as its keys text.
            Assert.Equal(keys.GetComponent<RectTransform>().sizeDelta.y, EcoApp.Find<EcoTable>("TablePrefab").GetComponent<RectTransform>().sizeDelta.y);
        }

        [Fact]
        public void PaletteColoursAndLabelTexts()
        {
            EcoApp.Start("de-DE");
            calculate();
            // In German the title, calculate button, header and selected pump use palette colours;
            // the selected item's title is white, and so is the unselected EcoLine 25-4.
            Assert.Equal(new Color32(0, 20, 100, 255), (Color32)EcoApp.Find<TextMeshProUGUI>("Title").color);
            Assert.Equal(new Color32(90, 200, 250, 255), (Color32)EcoApp.Find<Image>("CalcBtn").color);
            Assert.Equal(new Color32(51, 51, 51, 255), (Color32)EcoApp.Find<Image>("Header").color);
            Assert.Equal(new Color32(0, 20, 100, 255), (Color32)EcoApp.Find<Image>("EcoLine 25-6").color);
            Assert.Equal(new Color32(255, 255, 255, 255), (Color32)EcoApp.Find<EcoMenuItem>("EcoLine 25-6").title.color);
            Assert.Equal(new Color32(255, 255, 255, 255), (Color32)EcoApp.Find<Image>("EcoLine 25-4").color);
            Assert.Equal("Berechnen", EcoApp.Value("CalcBtn/Text"));
            // MailPopUp is activated directly, and one frame lets its labels get the German text.
            GameObject.Find("Canvas").transform.Find("MailPopUp").gameObject.SetActive(true);
            EcoApp.Run("frames 1");
            Assert.Equal("Schließen", EcoApp.Value("MailPopUp/CloseMailBtn/Text"));
            // German output uses a comma and h/Tag: 17,3 for the 17.33 found above.
            Assert.Equal("17,3 h/Tag", EcoApp.Value(VALUES + "HoursDayEco"));
        }
    }
}
