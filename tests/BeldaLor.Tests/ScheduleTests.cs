/*
 * Books an appointment for a service and a professional on the last free day of the current month,
 * then cancels it, checking the server's slots both times. Free days are read from the calendar
 * text with a pattern that captures each marked day's date in parentheses. The test relies on the
 * last such day being bookable at 18:30. A time is first picked on next month's 1st, before the
 * real day is chosen, to check that the time list follows the chosen date.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Book an appointment for a service, professional, day and hour the server offers, then cancel it.
    [Collection("App")]
    public class ScheduleTests
    {
        [Fact]
        public async Task AnaBooksACheckUpOnAFreeDayOfThisMonthThenCancelsIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerSchedule schedule = server.Services.GetRequiredService<ServerHost>().Data.Schedule;
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Schedules");
                // An appointment from the seed data is already listed, which is why the list later
                // holds two items and then one.
                Assert.Contains("1. Physiotherapy | 01/08/2027 | Marta Lopes | 14:00:00", await AppStartTests.waitFor(app, "Physiotherapy"));
                await app.Run("tap \"New appointment\"");
                await AppStartTests.waitFor(app, "Occupational health check-up");
                await app.Run("tap \"Occupational health check-up\"");
                await AppStartTests.waitFor(app, "Dr. Helena Costa");
                await app.Run("tap \"Dr. Helena Costa\"");
                await AppStartTests.waitFor(app, "Available times");

                // The calendar marks the free days of the month it opens on; the last one is taken at its last hour.
                MatchCollection free = Regex.Matches(await app.Run("tap Date"), @"\[\d+ •\] \((\S+)\)");
                Assert.NotEmpty(free);
                // The capture group is the date in parentheses; the last match is the month's last
                // free day.
                DateTime day = DateTime.Parse(free[free.Count - 1].Groups[1].Value);
                // Guards that the calendar opened on the current month.
                Assert.Equal((DateTime.Today.Year, DateTime.Today.Month), (day.Year, day.Month));
                // An hour of next month's 1st first: the day then chosen lists and books its own hours.
                await app.Run("tap >");
                // The 1st of the following month, formatted as the calendar cells are tapped; a
                // last free day in March gives April's 1st.
                await app.Run("tap " + new DateTime(day.Year, day.Month, 1).AddMonths(1).ToString("yyyy-MM-dd"));
                await AppStartTests.waitFor(app, "10:30");
                Assert.Contains("1. Time | 10:30 |", await app.Run("tap 10:30"));
                await app.Run("tap Date");
                await app.Run("tap " + day.ToString("yyyy-MM-dd"));
                await AppStartTests.waitFor(app, "18:30");
                Assert.Contains("1. Time | 18:30 |", await app.Run("tap 18:30"));
                Assert.Contains("Appointment scheduled.", await app.Run("tap Schedule"));
                // Single both finds the booking and fails if two slots match; 18.5 hours after
                // midnight is 18:30.
                ServerSlot booked = schedule.Slots.Single(s => s.EmployeeId == 101 && s.When == day.AddHours(18.5));
                Assert.Contains("1. Occupational health check-up | " + day.ToString("MM/dd/yyyy") + " | Dr. Helena Costa | 18:30:00", await AppStartTests.waitFor(app, "2 items"));

                await app.Run("tap \"Occupational health check-up\"");
                Assert.Contains("Appointment cancelled.", await app.Run("tap \"Cancel appointment\""));
                // Cancelling frees the slot by setting EmployeeId to 0 instead of removing it, so
                // the same object can be checked.
                Assert.Equal(0, booked.EmployeeId);
                Assert.DoesNotContain("Occupational health check-up", await AppStartTests.waitFor(app, "1 items"));
            }
        }
    }
}
