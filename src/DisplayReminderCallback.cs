namespace MidaLia
{
    /// <summary>Form1.DisplayReminder called on the main window's thread (the scheduler's reminders).</summary>
    public delegate void DisplayReminderCallback(CScheduler.eRemindType RemindType);
}
