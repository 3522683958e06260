/*
 * Checks the drilling and sealing logs. Readings taken in the same clock minute fill one row, and
 * a reading for a column already filled starts a new row. Each column's count is checked,
 * including that negative gas is not counted but a negative level is. Cells are read by row order
 * under the parent and by column order within the row's children.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerLogTests : DrillerScene
{
    /// <summary>
    /// Mechanical speed is fixed at 4 and fluid speed at 0.
    /// </summary>
    private DrillingReport Drilling(Transform rows, MenuValue gas, MenuValue level) => Make<DrillingReport>(null,
        "_elementPrefab", Prefab<DrillingReportElement>("_timeText", "_gasContentText", "_mechanicalSpeedText", "_fluidLevelText", "_fluidSpeedText"),
        "_parentForElements", rows, "_gasContent", gas, "_mechanicalSpeed", Menu(4), "_fluidLevel", level, "_fluidSpeed", Menu(0));

    /// <summary>Rows are stamped with the clock's minute: keep clear of a minute's end.</summary>
    private static void WithinOneMinute()
    {
        // From second 57 on, a 4 s sleep moves into the next minute, so every row the test writes
        // shares one minute.
        if (DateTime.Now.Second >= 57) Thread.Sleep(4000);
    }

    /// <summary>
    /// Columns follow the order the prefab's Texts were made: 0 is time, 1 is gas, 3 is level.
    /// </summary>
    private static string Cell(Transform rows, int row, int column) => rows.GetChild(row).GetChild(column).GetComponent<Text>().text;

    [Fact]
    public void D8_ReadingsInOneMinuteFillOneRow_RepeatedReadingStartsNewRow()
    {
        Transform drillingRows = Obj().transform, sealingRows = Obj().transform;
        var drilling = Drilling(drillingRows, Menu(2.5f), Menu(-1.5f));
        var sealing = Make<SealingReport>(null, "_elementPrefab", Prefab<SealingReportElement>("_timeText", "_dischargePressureText", "_annularPressureText"),
            "_parentForElements", sealingRows, "_dischargePressure", Menu(5), "_annularPressure", Menu(40));
        WithinOneMinute();
        Play();

        drilling.AddGasContent();
        drilling.AddMechanicalSpeed();
        drilling.AddFluidLevel();
        drilling.AddFluidSpeed();
        Assert.Equal(1, drillingRows.childCount);
        Assert.True(drillingRows.GetChild(0).gameObject.activeSelf);
        Assert.Equal(DateTime.Now.ToString("HH:mm"), Cell(drillingRows, 0, 0));
        Assert.Equal("2.5", Cell(drillingRows, 0, 1));
        Assert.Equal("-1.5", Cell(drillingRows, 0, 3));
        // The gas column of the first row is already filled, so this reading starts a second row,
        // giving counts of 2, 1, 1 and 1.
        drilling.AddGasContent();
        Assert.Equal(2, drillingRows.childCount);
        Assert.Equal(new[] { 2, 1, 1, 1 }, new[] { drilling.SumOfGasContent(), drilling.SumOfMechSpeed(), drilling.SumOfFluidLevel(), drilling.SumOfFluidSpeed() });

        sealing.AddDischargePressure();
        sealing.AddAnnularPressure();
        Assert.Equal(1, sealingRows.childCount);
        // The annular column shows 40 with two decimals.
        Assert.Equal("40.00", Cell(sealingRows, 0, 2));
        sealing.AddAnnularPressure();
        Assert.Equal(2, sealingRows.childCount);
        Assert.Equal(1, sealing.SumOfDischargePressure());
        Assert.Equal(2, sealing.SumOfAnnularPressure());
    }

    [Fact]
    public void D8_NegativeGasIsNotCountedButNegativeLevelIs()
    {
        Transform rows = Obj().transform;
        var drilling = Drilling(rows, Menu(-3), Menu(-3));
        WithinOneMinute();
        Play();

        drilling.AddGasContent();
        drilling.AddFluidLevel();
        drilling.AddGasContent();
        // Both -3 gas readings are skipped, so the level alone fills one row: gas counts 0 and
        // level counts 1.
        Assert.Equal(1, rows.childCount);
        Assert.Equal(0, drilling.SumOfGasContent());
        Assert.Equal(1, drilling.SumOfFluidLevel());
    }
}
