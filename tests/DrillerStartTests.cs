/*
 * Checks that the driller checklist pushes its start conditions into the conditions panel, the
 * density menu and the GNVP condition holder. It also checks that the menu activator reopens that
 * panel. The test builds one ConditionElement per panel field and marks the throttle and
 * close-method elements. It then calls SetConditions and compares label text and panel values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerStartTests : SceneTest
{
    [Fact]
    public void D1_SetConditions_FillsConditionsPanelAndGnvp()
    {
        var panel = Make<Conditions>("Conditions");
        panel.gameObject.SetActive(false);
        var labels = new Dictionary<string, Text>();
        foreach (string field in new[] { "_axialLoad", "_rotationSpeed", "_fluidDensity", "_throttle", "_pump1Bushing", "_pump2Bushing", "_pump1Speed", "_pump2Speed", "_closeParameter", "_throttleDegree" })
        {
            labels[field] = Make<Text>(field, panel.gameObject);
            var element = labels[field].gameObject.AddComponent<ConditionElement>();
            Set(element, "_valueText", labels[field]);
            // The throttle element shows a device label rather than the bare number, and the
            // close-method element shows the method name, so each needs its own flag.
            Set(element, "_isThrottle", field == "_throttle");
            Set(element, "_isCloseParameter", field == "_closeParameter");
            Set(panel, field, element);
        }
        var density = Make<MenuValue>("Density");
        Set(density, "_text", density.gameObject.AddComponent<Text>());
        Set(panel, "_fluidDensityMenu", density);
        var logic = Make<PumpsLogic>();
        var gnvp = Make<ConditionsGNVP>(null, "_mm", logic);
        Set(logic, "_conditionsGNVP", gnvp);
        var conditions = Make<ConditionsDrillingCheckList>();
        conditions._conditionsSetter = panel;
        conditions._conditionsGnvpSetter = gnvp;
        conditions._stabilization = Make<StabilizationPressure>();
        var supervisorPanel = Make<Text>("ConditionsSupervisor").gameObject;
        supervisorPanel.SetActive(false);
        var activator = Make<ConditionsMenuActivator>(null, "_conditionsDrilling", panel.gameObject, "_conditionsSupervisor", supervisorPanel);
        Root.SetActive(true);

        conditions._axialLoad = 12;
        conditions._fluidDensity = 1200;
        conditions._throttle = Throttle._2;
        conditions._pump1Bushing = PumpBush._170;
        conditions._closeParameter = CloseParameter.Мягкий;
        conditions._deltaFluidSpeedDirect = 0.5f;
        // With throttle 2 and the soft close method, the labels show the throttle and method
        // names. The panel reports Throttle as 2 and CloseParameter as the enum value, and the
        // GNVP holder gets a critical volume of 150 with IsSoft set.
        conditions.SetConditions();

        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("12", labels["_axialLoad"].text);
        Assert.Equal("Дроссель 2", labels["_throttle"].text);
        Assert.Equal("170", labels["_pump1Bushing"].text);
        Assert.Equal("Мягкий метод", labels["_closeParameter"].text);
        Assert.Equal(2, panel.Throttle);
        Assert.Equal((int)CloseParameter.Мягкий, panel.CloseParameter);
        Assert.Equal(1200f, density.Value);
        Assert.Equal(150f, gnvp.CriticalVolume);
        Assert.True(gnvp.IsSoft);

        // Hiding the panel first shows that the activator opens the driller panel and keeps the
        // supervisor panel hidden.
        panel.gameObject.SetActive(false);
        activator.ActivateMenu();
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(supervisorPanel.activeSelf);
    }
}
