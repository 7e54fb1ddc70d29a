/*
 * Drives SchedulesTable with a DevExpress Appointment. DBInsert stores the appointment and writes
 * the new row's nidx back into its CustomFields. DBUpdate then rewrites the same row from the
 * changed appointment, and DeleteRow removes the row by that nidx. The test reads the row straight
 * from schedules to see which appointment values land in which columns.
 */
using System;
using System.Data;
using DevExpress.XtraScheduler;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 일정관리 (ScheduleSaveWindow, ScheduleManageUC): an appointment is stored in schedules with its custom fields,
    /// changed through its nidx, and deleted; a key that is not a number deletes nothing.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ScheduleTests
    {
        private readonly Database m_db;

        public ScheduleTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesEditsAndDeletesAnAppointment_BadKeyRefused()
        {
            FenvonixEnv.Login(m_db);
            var table = new SchedulesTable(m_db);

            // what ScheduleSaveWindow.SyncAppointment puts on the appointment
            var apt = new Appointment(AppointmentType.Normal) { AllDay = true, Start = new DateTime(2026, 12, 24), Subject = "정기점검", Description = "리프트 점검" };
            apt.CustomFields["start_time"] = "09:30";
            apt.CustomFields["schedule_type"] = "업무";
            apt.CustomFields["period"] = "0";
            apt.CustomFields["cycle"] = 2;          // 매월
            apt.CustomFields["hidden"] = false;
            Assert.True(table.DBInsert(apt, 1, 0));
            // Read after DBInsert, since the insert is what sets it; every later step finds the
            // row through this value.
            string nidx = apt.CustomFields["nidx"].ToString();

            apt.Subject = "[종결] 정기점검";
            apt.Description = "it's done";
            apt.CustomFields["hidden"] = true;
            Assert.True(table.DBUpdate(apt, 1, 1));

            // Read after the update, so the columns show the edited subject, note and hidden flag
            // next to the values kept from the insert.
            DataRow row = m_db.GetDataRow("SELECT start_date, start_time, subject, note, hidden, cycle, type, charge_code, data_creator FROM schedules WHERE nidx = " + nidx);
            Assert.Equal(new DateTime(2026, 12, 24), Convert.ToDateTime(row["start_date"]));
            Assert.Equal("09:30", row["start_time"]);
            Assert.Equal("[종결] 정기점검", row["subject"]);
            Assert.Equal("it's done", row["note"]);
            Assert.True(Convert.ToBoolean(row["hidden"]));
            // cycle keeps the number 2 set on the appointment, and type takes the schedule_type
            // text.
            Assert.Equal(2, Convert.ToInt32(row["cycle"]));
            Assert.Equal("업무", row["type"]);
            Assert.Equal(1, Convert.ToInt32(row["charge_code"]));

            // A key that is not a number deletes nothing and gives false; the next call shows the
            // row was still there.
            Assert.False(table.DeleteRow("x" + nidx));
            Assert.True(table.DeleteRow(nidx));
            // Zero rows with that nidx remain once the delete has succeeded.
            Assert.Equal(0, m_db.GetRowCount("schedules", "nidx = " + nidx, false));
        }
    }
}
