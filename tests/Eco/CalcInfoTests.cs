/*
 * Checks that the table loader splits columns on semicolons or tabs, turns values with a decimal
 * comma into numbers and keeps other text as strings. Only the rows after the name and unit lines
 * become entries. The loader is an enumerator, drained here in a loop without running frames. A
 * missing file leaves List null.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace Tests.Eco
{
    public class CalcInfoTests
    {
        [Fact]
        public void TablesSplitOnSemicolonOrTabAndReadGermanNumbers()
        {
            Workspace.Reset();
            EcoItemElementCalcInfo table = new EcoItemElementCalcInfo(Workspace.Write("table.csv",
                "Title\r\nn;Q\tP1;Note;Empty\r\n1/min;m³/h;kW;;\r\n1500;1,25\t0,006;slow;\n2000;2;0,010\r\n"));
            IEnumerator load = table.loadAndParseTBLAsync();
            // Draining the enumerator runs the whole load at once, with no frames in between.
            while (load.MoveNext()) { }

            Assert.Equal(2, table.List.Count);
            Assert.Equal(1500, table.List[0]["n"]);
            Assert.Equal(1.25f, table.List[0]["Q"]);
            Assert.Equal(0.006f, table.List[0]["P1"]);
            Assert.Equal("slow", table.List[0]["Note"]);
            // The first row ends "slow;", so Empty gets an empty value, which reads as 0; the
            // second row stops after three values, so it has no Note key.
            Assert.Equal(0, table.List[0]["Empty"]);
            Assert.Equal(2, table.List[1]["Q"]);
            Assert.False(table.List[1].ContainsKey("Note"));

            EcoItemElementCalcInfo missing = new EcoItemElementCalcInfo("missing.csv");
            load = missing.loadAndParseTBLAsync();
            while (load.MoveNext()) { }
            Assert.Null(missing.List);
        }
    }
}
