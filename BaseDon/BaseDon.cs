// BaseDon: the maker's library that CalendarRooms.5.cs imports; nothing of it is called, so only its namespace is declared.
namespace BaseDon
{
}
