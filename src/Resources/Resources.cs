// MidaLia.Resources: imported by CalendarRooms.ButtonClicks.cs; nothing of it is called, so only its namespace is declared.
namespace MidaLia.Resources
{
}
