/*
 * Calls each converter's Convert or ConvertBack directly with the pt-BR culture and checks the
 * text or value it returns. The tests cover the parameter that picks the output form and the empty
 * or null inputs.
 */
using System;
using System.Globalization;
using XamarinUtils.Converters;
using Xunit;

namespace BeldaLor.Tests
{
    // The converters that the pages bind through (004_XamarinUtils/src/Converters).
    public class ConverterTests
    {
        private static readonly CultureInfo PT = CultureInfo.GetCultureInfo("pt-BR");

        [Fact]
        public void DatesShowInTheAskedFormAndAnEmptyDateShowsNothing()
        {
            var converter = new DateTimeConverter();
            var day = new DateTime(2026, 3, 5, 14, 7, 0);
            // With no parameter the date uses the culture's day-first short form; "rpc" gives a
            // year-first form that does not follow the culture.
            Assert.Equal("05/03/2026", converter.Convert(day, typeof(string), null, PT));
            Assert.Equal("Março", converter.Convert(day, typeof(string), "monthlong", PT));
            Assert.Equal("2026-03-05 14:07:00", converter.Convert(day, typeof(string), "rpc", PT));
            // DateTime.MinValue counts as no date and yields an empty string.
            Assert.Equal("", converter.Convert(DateTime.MinValue, typeof(string), "datetime", PT));
        }

        [Fact]
        public void HtmlBecomesItsTextWithOrWithoutABody()
        {
            var converter = new HtmlTextToTextConverter();
            // The &nbsp; entity becomes a plain space and tags are dropped; with a body present,
            // only its inner text is kept.
            Assert.Equal("Hello world", converter.Convert("<p>Hello&nbsp;<b>world</b></p>", typeof(string), null, PT));
            Assert.Equal("Hi", converter.Convert("<html><body>Hi</body></html>", typeof(string), null, PT));
            Assert.Equal("", converter.Convert(null, typeof(string), null, PT));
        }

        [Fact]
        public void CaseFollowsTheParameterAndTTrimsFirst()
        {
            var converter = new StringCaseConverter();
            Assert.Equal("ANA", converter.Convert("ana", typeof(string), null, PT));
            Assert.Equal("Maria Silva", converter.Convert("MARIA SILVA", typeof(string), "c", PT));
            // "tf" trims first, then lowers all but the first letter, so "  fOLHA " becomes
            // "Folha"; an unknown parameter leaves the text as it is.
            Assert.Equal("Folha", converter.Convert("  fOLHA ", typeof(string), "tf", PT));
            Assert.Equal("as is", converter.Convert("as is", typeof(string), "x", PT));
        }

        [Fact]
        public void EnumsGoToIntsAndBack()
        {
            var converter = new EnumToIntConverter();
            Assert.Equal(2, converter.Convert(DayOfWeek.Tuesday, typeof(int), null, PT));
            // A string is not an enum value, so it converts to 0, not to Tuesday's 2.
            Assert.Equal(0, converter.Convert("Tuesday", typeof(int), null, PT));
            Assert.Equal(DayOfWeek.Friday, converter.ConvertBack(5, typeof(DayOfWeek), null, PT));
            // The report list shows a file's type through its translated name.
            Assert.Equal("PDF", new EnumToStringConverter().Convert(PelneRix.RemoteComponents.SpoolManager.FileType.tfPDF, typeof(string), null, PT));
        }
    }
}
