// MidaLia.Resources: imported by CalendarRooms.6.cs; nothing of it is called, so only its namespace is declared.
namespace MidaLia.Resources
{
}
