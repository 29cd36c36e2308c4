/*
 * Runs DataSource against a real MySQL database named by the QuaratraServer connection string and
 * checks what its members return. xUnit builds a fresh instance for every test, so the constructor
 * empties all twelve tables first. TRUNCATE also restarts each auto-increment, which lets a test
 * refer to inserted rows as ids 1, 2, 3 in insert order. Rows go in through Insert with
 * parameters, and bools are written as the text 'true', the form the MySql wrapper reads back.
 */
#region

using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

#endregion

namespace Manager.Model.Tests
{
    /// <summary>
    /// The jobs of DataSource against the database quaratra_test. The tests of one class run one
    /// after another, and each starts from empty tables.
    /// </summary>
    public class DataSourceTests
    {
        /// <summary>
        /// Column list shared by every RequestShipping insert; the six values passed after it
        /// follow this order.
        /// </summary>
        private const string Request = "Status, DateCreate, PlaceLoad, PlaceUnload, CultureId, DispatcherId";

        public DataSourceTests()
        {
            foreach (var table in new[]
            {
                "Cultures", "Places", "CompanyClient", "User", "RequestShipping", "RequestShippingDay",
                "AccreditationDriver", "AccreditationTruck", "AccreditationTrailer", "UserDriver", "UserTruck",
                "UserTrailer"
            })
            {
                Execute($"TRUNCATE TABLE `{table}`");
            }
        }

        [Fact]
        public async Task GetActualRequestsListsNewThenInWorkRequests()
        {
            Insert("Cultures", "Name", "Пшеница");
            Insert("Places", "Name", "Ростов");
            Insert("Places", "Name", "Азов");
            Insert("CompanyClient", "Name", "Агро");
            Insert("User", "CompanyId, FullName", 1, "Иван Петров");
            // Request 1 is in work, 2 and 4 are new, and 3 has status 2. Request 4 names
            // dispatcher 7, for whom no User row exists.
            Insert("RequestShipping", Request, 1, new DateTime(2026, 12, 1, 8, 30, 0), 1, 2, 1, 1);
            Insert("RequestShipping", Request, 0, new DateTime(2026, 12, 2, 9, 45, 0), 2, 1, 1, 1);
            Insert("RequestShipping", Request, 2, new DateTime(2026, 12, 3, 10, 0, 0), 1, 2, 1, 1);
            Insert("RequestShipping", Request, 0, new DateTime(2026, 12, 4, 11, 0, 0), 1, 2, 1, 7);
            IDataSource source = new DataSource();

            var rows = await source.GetActualRequests();

            // Requests 2 and 4 (status 0) precede 1 (status 1), and 3, with status 2, is not
            // listed.
            Assert.Equal(new[] { 2, 4, 1 }, rows.Select(x => x.Index));
            // Column1 holds the creation time as day.month.year hours:minutes, a line break, then
            // the status text from ToStringStatus.
            Assert.Equal("02.12.2026 09:45\nНовая", rows[0].Column1);
            // Column2 is load place, unload place, then culture. Request 2 loads at place 2 and
            // unloads at place 1, so the expected text shows which field comes first.
            Assert.Equal("Азов\nРостов\nПшеница", rows[0].Column2);
            // Column3 is the dispatcher's full name above the name of their company, reached
            // through CompanyId.
            Assert.Equal("Иван Петров\nАгро", rows[0].Column3);
            // With no user for dispatcher 7, Column3 is empty rather than null, and the row is
            // still listed.
            Assert.Equal("", rows[1].Column3);
            Assert.Equal("01.12.2026 08:30\nВ работе", rows[2].Column1);
            // The count agrees with the listed rows, so it too leaves out the status-2 request.
            Assert.Equal(rows.Count, source.GetActivRequestCount());
        }

        [Fact]
        public async Task GetRequestAndGetRequestShippingDayReadTheRequestById()
        {
            Insert("RequestShipping", Request, 0, new DateTime(2026, 12, 1, 8, 30, 0), 1, 2, 1, 1);
            Insert("RequestShipping", Request, 1, new DateTime(2026, 12, 2, 9, 0, 0), 1, 2, 1, 1);
            // Days 5 and 7 belong to request 2 and day 6 to request 1, so the expected days 5 and
            // 7 test the match on ShippingId.
            Insert("RequestShippingDay", "ShippingId, Date", 2, new DateTime(2026, 12, 5));
            Insert("RequestShippingDay", "ShippingId, Date", 1, new DateTime(2026, 12, 6));
            Insert("RequestShippingDay", "ShippingId, Date", 2, new DateTime(2026, 12, 7));
            IDataSource source = new DataSource();

            Assert.Equal(new DateTime(2026, 12, 2, 9, 0, 0), (await source.GetRequest(2)).DateCreate);
            Assert.Equal(new[] { 5, 7 }, (await source.GetRequestShippingDay(2)).Select(x => x.Date.Day));
        }

        [Fact]
        public async Task GetPlacesByIdsAsyncFindsAnIdGivenTwiceOnce()
        {
            Insert("Places", "Name", "Ростов");
            Insert("Places", "Name", "Азов");
            Insert("Places", "Name", "Ейск");
            IDataSource source = new DataSource();

            // Id 3 is asked for twice and the ids are out of order, yet the expected result has
            // each place once, in table order.
            var places = await source.GetPlacesByIdsAsync(new[] { 3, 1, 3 }.ToList());

            Assert.Equal(new[] { "Ростов", "Ейск" }, places.Select(x => x.Name));
        }

        [Fact]
        public async Task GetCheckListsPendingDriversThenTrucksThenTrailers()
        {
            // Each item kind has one row to be listed and one held back by a flag: the second
            // trailer is deleted, the second truck waits, and the first driver is confirmed.
            Insert("AccreditationTrailer", "Plate", "РО1234");
            Insert("AccreditationTrailer", "Plate, IsDeleted", "РО5678", "true");
            Insert("AccreditationTruck", "Plate, Brand", "А123ВС161", "КамАЗ");
            Insert("AccreditationTruck", "Plate, Brand, IsWait", "В456ОР161", "МАЗ", "true");
            Insert("AccreditationDriver", "Name, Surname, MiddleName, Confirm", "Пётр", "Ильин", "Ильич", "true");
            Insert("AccreditationDriver", "Name, Surname, MiddleName", "Олег", "Сидоров", "Иванович");
            Insert("User", "CompanyId, UserName", 1, "ivan");
            Insert("User", "CompanyId, UserName", 1, "petr");
            // Driver 2 is linked to both users and truck 1 to the second user; no trailer has a
            // link.
            Insert("UserDriver", "UserId, DriverId", 1, 2);
            Insert("UserDriver", "UserId, DriverId", 2, 2);
            Insert("UserTruck", "UserId, TruckId", 2, 1);
            IDataSource source = new DataSource();

            var rows = await source.GetCheck();

            // Rows come drivers first, then trucks, then trailers. Column2 holds the kind's label,
            // and Column3 holds the full name or the plate and brand.
            Assert.Equal(new[] { "Водитель", "Автомобиль", "Прицеп" }, rows.Select(x => x.Column2));
            Assert.Equal(new[] { "Сидоров Олег Иванович", "А123ВС161 КамАЗ", "РО1234" }, rows.Select(x => x.Column3));
            // Column4 lists the UserName of each linked user, each followed by a line break, and
            // is empty when no user is linked.
            Assert.Equal(new[] { "ivan\npetr\n", "petr\n", "" }, rows.Select(x => x.Column4));
            Assert.Equal(rows.Count, await source.GetActivCheckCount());
            // With no UserTrailer rows, the user lookup for a trailer gives an empty list, not
            // null.
            Assert.Empty(source.GetUsersForTrailers(new[] { 1 }.ToList()));
        }

        [Fact]
        public async Task AccSearchFindsTheExactTextAmongDeletedOrKeptItems()
        {
            // The name holds a quote and a backslash, and the search must still match it exactly;
            // this driver is marked deleted.
            Insert("AccreditationDriver", "Name, Surname, IsDeleted", "O'Brien\\x", "Смит", "true");
            Insert("AccreditationTruck", "Plate", "А123ВС161");
            IDataSource source = new DataSource();

            var deleted = await source.AccSearch(new SearchConditions { Text = "O'Brien\\x", IsDeleted = true });
            var kept = await source.AccSearch(new SearchConditions { Text = "O'Brien\\x" });
            var truck = await source.AccSearch(new SearchConditions { Text = "А123ВС161" });

            // Column3 is surname, name and middle name joined by spaces; the middle name was never
            // inserted, hence the trailing space.
            Assert.Equal("Смит O'Brien\\x ", deleted.Single().Column3);
            // The same text with IsDeleted false finds nothing, so the deleted flag must match as
            // well.
            Assert.Empty(kept);
            // A truck is found by its plate too, labelled by kind in Column2.
            Assert.Equal("Автомобиль", truck.Single().Column2);
        }

        [Fact]
        public async Task GetDriverGetTruckAndGetTrailerFindByIdOrPlate()
        {
            Insert("AccreditationDriver", "Surname", "Сидоров");
            Insert("AccreditationTruck", "Plate, Brand", "А123ВС161", "КамАЗ");
            Insert("AccreditationTrailer", "Plate", "РО1234");
            IDataSource source = new DataSource();

            Assert.Equal("Сидоров", (await source.GetDriver(1)).Surname);
            Assert.Equal("КамАЗ", (await source.GetTruck("А123ВС161")).Brand);
            Assert.Equal(1, (await source.GetTrailer("РО1234")).Id);
            // A missing id, or a plate that belongs to the other kind, gives null rather than an
            // exception.
            Assert.Null(await source.GetDriver(2));
            Assert.Null(await source.GetTruck("РО1234"));
            Assert.Null(await source.GetTrailer("А123ВС161"));
        }

        [Fact]
        public async Task UpdateConfirmsADriver()
        {
            Insert("AccreditationDriver", "Name, Surname", "Олег", "Сидоров");
            IDataSource source = new DataSource();
            // The driver is read back first so that Update, which writes every column the table
            // has, keeps the stored name.
            var driver = await source.GetDriver(1);
            driver.Confirm = true;

            source.Update(driver);

            // Once confirmed, the driver no longer counts as pending, in the list or in the count.
            Assert.Empty(await source.GetCheck());
            Assert.Equal(0, await source.GetActivCheckCount());
            Assert.True((await source.GetDriver(1)).Confirm);
            Assert.Equal("Олег", (await source.GetDriver(1)).Name);
        }

        private static void Insert(string table, string columns, params object[] values)
        {
            // One placeholder @p0, @p1 and so on per value; the column text must name the same
            // number of columns in the same order.
            var names = string.Join(", ", values.Select((x, i) => "@p" + i));
            Execute($"INSERT INTO `{table}` ({columns}) VALUES ({names})", values);
        }

        private static void Execute(string sql, params object[] values)
        {
            // Each statement reads the connection string and opens its own connection, so no
            // connection is shared between calls.
            var connectionString = ConfigurationManager.ConnectionStrings["QuaratraServer"].ConnectionString;
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                command.ExecuteNonQuery();
            }
        }
    }
}
