// BaseDon: the maker's library that CalendarRooms.CellSecondDiv.cs imports; nothing of it is called, so only its namespace is declared.
namespace BaseDon
{
}
