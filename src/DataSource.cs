/*
 * Reads and updates shipping requests, places, users, companies and accreditation records for
 * drivers, trucks and trailers through the MySql wrapper, and turns them into TableModel rows for
 * display. Every query goes through the single MySql instance built in the constructor: a query is
 * opened for a table type, conditions are added as text, then Select or Count runs it. The culture
 * list is loaded once at construction and reused for every request row. The Task-returning methods
 * do their work on a thread-pool thread via Task.Run. The accreditation row builders first look up
 * the users bound to each record through link tables, then join them in memory.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Manager.Model.SqlTables;
using MySqlRequester;

#endregion

namespace Manager.Model
{
    public class DataSource : IDataSource
    {
        /// <summary>
        /// Shared by every method, including those running inside Task.Run, so concurrent calls all
        /// use this one instance.
        /// </summary>
        private readonly MySql _sql;
        /// <summary>
        /// Filled once by the constructor, so rows added to the Cultures table later are not seen
        /// until a new DataSource is created.
        /// </summary>
        private readonly List<Cultures> _cultures;

        public DataSource()
        {
            // Throws a NullReferenceException at construction when the config file has no
            // "QuaratraServer" connection string, because the indexer returns null for an unknown
            // name.
            var connectionString = ConfigurationManager.ConnectionStrings["QuaratraServer"].ConnectionString;
            _sql = new MySql(connectionString);
            // Loaded here so GetActualRequests can resolve CultureId without a query per call; if
            // this select throws, construction itself fails.
            _cultures = _sql.Select<Cultures>();
        }

        /// <summary>
        /// Returns a new empty list on each call, as GetEvents, GetRequests and GetAtps also do.
        /// </summary>
        public List<TableModel> GetTasks()
        {
            return new List<TableModel>();
        }

        public List<TableModel> GetEvents()
        {
            return new List<TableModel>();
        }

        public List<TableModel> GetTrucks()
        {
            // Fixed sample rows, not read from the database; Index runs 0, 1, 2 and Column1 embeds
            // line breaks for multi-line cells.
            return new List<TableModel>
            {
                new TableModel
                {
                    Column1 = "12.01 00:15 \nПогружен \nЗаявка №1",
                    Column2 = "Разная иформация о том, что могло бы быть",
                    Index = 0
                },
                new TableModel
                {
                    Column1 = "13.01 13:15 \nПогружен \nЗаявка №2",
                    Column2 = "В России заявили об полном уничтожении запасов вещества, которым отравили Скрипаля",
                    Index = 1
                },
                new TableModel
                {
                    Column1 = "14.01 18:15 \nПогружен \nЗаявка №3",
                    Column2 = "В конгрессе США не нашли связи между избирательной кампанией Трампа и Россией",
                    Index = 2
                }
            };
        }

        public Task<List<Places>> GetPlacesByIdsAsync(List<int> pIds)
        {
            // Runs the synchronous lookup on a thread-pool thread and gives the caller the places
            // matching the given ids.
            return Task.Run(() => GetPlacesByIds(pIds));
        }

        private List<Places> GetPlacesByIds(List<int> pIds)
        {
            // Duplicates are removed first so each id adds one condition, e.g. ids [3, 8, 3]
            // become [3, 8].
            pIds = pIds.Distinct().ToList();
            using (var q = _sql.OpenQuery(typeof(Places)))
            {
                foreach (var p in pIds)
                {
                    // Each id adds one alternative condition, so the select returns rows whose Id
                    // equals any listed id; an id with no row simply yields nothing.
                    q.Or($"Id = {p}");
                }

                return _sql.Select<Places>(q);
            }
        }

        private List<CompanyClient> GetCompanyByIds(List<int> pIds)
        {
            // Same steps as GetPlacesByIds: deduplicate, add one Or condition per id, then select.
            pIds = pIds.Distinct().ToList();
            using (var q = _sql.OpenQuery(typeof(CompanyClient)))
            {
                foreach (var p in pIds)
                {
                    q.Or($"Id = {p}");
                }

                return _sql.Select<CompanyClient>(q);
            }
        }
        
        private List<User> GetUsersByIds(List<int> pIds)
        {
            pIds = pIds.Distinct().ToList();
            // With no ids the query would have no condition and load every user.
            if (pIds.Count == 0)
            {
                return new List<User>();
            }

            using (var q = _sql.OpenQuery(typeof(User)))
            {
                foreach (var p in pIds)
                {
                    q.Or($"Id = {p}");
                }

                return _sql.Select<User>(q);
            }
        }

        /// <summary>
        /// Doubles every backslash and every single quote so the value can sit inside a quoted SQL
        /// literal, e.g. O'Neil becomes O''Neil and a\b becomes a\\b; null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        public Task<List<TableModel>> GetActualRequests()
        {
            // Loads open requests (Status 0 or 1), then fetches places, dispatchers and their
            // companies in three batched selects and joins them in memory, so the number of
            // queries does not grow with the number of requests.
            return Task.Run(() =>
            {
                var result = new List<TableModel>();
                List<RequestShipping> requests;
                using(var q = _sql.OpenQuery(typeof(RequestShipping)))
                {
                    q.Or("Status = 0");
                    q.Or("Status = 1");
                    requests = _sql.Select<RequestShipping>(q);
                }

                // Returning here means no place, user or company lookup runs for an empty set.
                if (requests.Count == 0)
                {
                    return result;
                }
                
                // Load and unload ids go into one list so a single query fetches every place that
                // either end of any request refers to.
                var placeIds = requests.Select(x => x.PlaceLoad).ToList();
                placeIds.AddRange(requests.Select(x => x.PlaceUnload));

                var places = GetPlacesByIds(placeIds);
                
                var userIds = requests.Select(x => x.DispatcherId).ToList();
                var users = GetUsersByIds(userIds);
                // Company ids come from the users actually found, not from the requests, so a
                // dispatcher id with no user row contributes no company id.
                var companies = GetCompanyByIds(users.Select(x => x.CompanyId).ToList());

                // Status 0 rows are added before status 1 rows, so the result is grouped by status
                // rather than kept in database order.
                foreach (var request in requests.Where(x => x.Status == 0))
                {
                    var item = new TableModel
                    {
                        Index = request.Id
                    };

                    var column1 = new StringBuilder();
                    // Column1 is the creation time as day.month.year hour:minute on a 24-hour
                    // clock, followed by the status text on a second line.
                    column1.Append(request.DateCreate.ToString("dd.MM.yyyy HH:mm"));
                    column1.Append("\n");
                    column1.Append(request.Status.ToStringStatus());
                    item.Column1 = column1.ToString();

                    var column2 = new StringBuilder();
                    // A place or culture that is not found gives a null name, and appending a null
                    // string adds nothing, leaving an empty line between the newlines.
                    column2.Append(places.FirstOrDefault(x => x.Id == request.PlaceLoad)?.Name);
                    column2.Append("\n");
                    column2.Append(places.FirstOrDefault(x => x.Id == request.PlaceUnload)?.Name);
                    column2.Append("\n");
                    column2.Append(_cultures.FirstOrDefault(x => x.Id == request.CultureId)?.Name);
                    item.Column2 = column2.ToString();

                    var column3 = new StringBuilder();
                    var user = users.FirstOrDefault(x => x.Id == request.DispatcherId);
                    // Without a matching dispatcher, Column3 ends up as an empty string rather
                    // than null.
                    if (user != null)
                    {
                        column3.Append(user.FullName);
                        column3.Append("\n");
                        column3.Append(companies.FirstOrDefault(x => x.Id == user.CompanyId)?.Name);
                    }

                    item.Column3 = column3.ToString();

                    result.Add(item);
                }
                
                // Builds the same three columns as the loop above, so any change to the cell
                // layout has to be made in both loops.
                foreach (var request in requests.Where(x => x.Status == 1))
                {
                    var item = new TableModel
                    {
                        Index = request.Id
                    };
                    
                    var column1 = new StringBuilder();
                    column1.Append(request.DateCreate.ToString("dd.MM.yyyy HH:mm"));
                    column1.Append("\n");
                    column1.Append(request.Status.ToStringStatus());
                    item.Column1 = column1.ToString();
                    
                    var column2 = new StringBuilder();
                    column2.Append(places.FirstOrDefault(x => x.Id == request.PlaceLoad)?.Name);
                    column2.Append("\n");
                    column2.Append(places.FirstOrDefault(x => x.Id == request.PlaceUnload)?.Name);
                    column2.Append("\n");
                    column2.Append(_cultures.FirstOrDefault(x => x.Id == request.CultureId)?.Name);
                    item.Column2 = column2.ToString();
                    
                    var column3 = new StringBuilder();
                    var user = users.FirstOrDefault(x => x.Id == request.DispatcherId);
                    if (user != null)
                    {
                        column3.Append(user.FullName);
                        column3.Append("\n");
                        column3.Append(companies.FirstOrDefault(x => x.Id == user.CompanyId)?.Name);
                    }
                    item.Column3 = column3.ToString();
                    
                    result.Add(item);
                }
                
                return result;
            });
        }

        /// <summary>
        /// Uses the same status filter as GetActualRequests, so it counts the requests that method
        /// turns into rows, but it runs synchronously on the caller's thread.
        /// </summary>
        public int GetActivRequestCount()
        {
            using (var q = _sql.OpenQuery(typeof(RequestShipping)))
            {
                q.Or("Status = 0");
                q.Or("Status = 1");
                return _sql.Count(q);
            }
        }

        public List<TableModel> GetRequests()
        {
            return new List<TableModel>();
        }

        public List<TableModel> GetAtps()
        {
            return new List<TableModel>();
        }

        public Task<AccreditationDriver> GetDriver(int driverId)
        {
            return Task.Run(() =>
            {
                // The result is null when no driver has this Id.
                using (var q = _sql.OpenQuery(typeof(AccreditationDriver)))
                {
                    q.And($"Id = {driverId}");
                    return _sql.Select<AccreditationDriver>(q).FirstOrDefault();
                }
            });
        }

        public Task<List<TableModel>> GetCheck()
        {
            return Task.Run(() =>
            {
                // Collects records that are unconfirmed, not deleted and not waiting from the
                // three accreditation tables, drivers first, then trucks, then trailers, each
                // converted by its Select helper.
                var result = new List<TableModel>();
                using (var q = _sql.OpenQuery(typeof(AccreditationDriver)))
                {
                    q.And("Confirm = 'false'");
                    q.And("IsDeleted = 'false'");
                    q.And("IsWait = 'false'");
                    var list = _sql.Select<AccreditationDriver>(q);
                    result.AddRange(SelectDrivers(list));
                }

                using (var q2 = _sql.OpenQuery(typeof(AccreditationTruck)))
                {
                    q2.And("Confirm = 'false'");
                    q2.And("IsDeleted = 'false'");
                    q2.And("IsWait = 'false'");
                    var list = _sql.Select<AccreditationTruck>(q2);
                    result.AddRange(SelectTrucks(list));
                }

                using (var q3 = _sql.OpenQuery(typeof(AccreditationTrailer)))
                {
                    q3.And("Confirm = 'false'");
                    q3.And("IsDeleted = 'false'");
                    q3.And("IsWait = 'false'");
                    var list = _sql.Select<AccreditationTrailer>(q3);
                    result.AddRange(SelectTrailers(list));
                }

                return result;
            });
        }

        public List<User> GetUsersForTrailers(List<int> trailersId)
        {
            // Reads the trailer link rows, loads the linked users and sets each user's Binding to
            // that user's trailer ids, e.g. link rows (user 7, trailer 3) and (user 7, trailer 5)
            // give user 7 the Binding [3, 5].
            using (var query = _sql.OpenQuery(typeof(UserTrailer)))
            {
                foreach (var id in trailersId)
                {
                    query.Or($"TrailerId = {id}");
                }

                var userTrailers = _sql.Select<UserTrailer>(query);
                // Duplicate user ids from several links are removed inside GetUsersByIds, and an
                // empty link list returns no users.
                var users = GetUsersByIds(userTrailers.Select(x => x.UserId).ToList());
                foreach (var user in users)
                {
                    user.Binding =
                        userTrailers.Where(x => x.UserId == user.Id).Select(x => x.TrailerId).ToList();
                }

                return users;
            }
        }

        public void Update(AccreditationDriver driver)
        {
            // Writes the record back through the wrapper; the truck and trailer overloads below do
            // the same for their types.
            _sql.Update(driver);
        }

        public void Update(AccreditationTruck truck)
        {
            _sql.Update(truck);
        }

        public void Update(AccreditationTrailer trailer)
        {
            _sql.Update(trailer);
        }

        public Task<List<TableModel>> AccSearch(SearchConditions search)
        {
            return Task.Run(() =>
            {
                var result = new List<TableModel>();
                // Escaped once and reused in all three queries.
                var text = Escape(search.Text);
                using (var q = _sql.OpenQuery(typeof(AccreditationDriver)))
                {
                    // Text is compared by equality with each name and phone field, so partial
                    // input does not match.
                    q.Or($"Name = '{text}'");
                    q.Or($"Surname = '{text}'");
                    q.Or($"MiddleName = '{text}'");
                    q.Or($"Phone1 = '{text}'");
                    q.Or($"Phone2 = '{text}'");
                    // bool.ToString gives True or False; lowering it gives the same literal form
                    // the other filters in this class use.
                    q.And($"IsDeleted = '{search.IsDeleted.ToString().ToLower()}'");
                    var list = _sql.Select<AccreditationDriver>(q);
                    result.AddRange(SelectDrivers(list));
                }

                using (var q2 = _sql.OpenQuery(typeof(AccreditationTruck)))
                {
                    q2.Or($"Plate = '{text}'");
                    q2.And($"IsDeleted = '{search.IsDeleted.ToString().ToLower()}'");
                    var list = _sql.Select<AccreditationTruck>(q2);
                    result.AddRange(SelectTrucks(list));
                }

                using (var q3 = _sql.OpenQuery(typeof(AccreditationTrailer)))
                {
                    q3.Or($"Plate = '{text}'");
                    q3.And($"IsDeleted = '{search.IsDeleted.ToString().ToLower()}'");
                    var list = _sql.Select<AccreditationTrailer>(q3);
                    result.AddRange(SelectTrailers(list));
                }
                
                // The message box is shown from the task's thread before the empty list is
                // returned to the caller.
                if (result.Count == 0)
                {
                    MessageBox.Show("По этому запросу ничего не найдено.");
                }
                
                return result;
            });
        }

        public Task<int> GetActivCheckCount()
        {
            // Counts with the same three filters GetCheck uses, applied through GetCount, so for
            // unchanged data the total equals the number of rows GetCheck returns.
            return Task.Run(() =>
            {
                var count = 0;
                using (var q = _sql.OpenQuery(typeof(AccreditationDriver)))
                {
                    count += GetCount(q);
                }

                using (var q = _sql.OpenQuery(typeof(AccreditationTruck)))
                {
                    count += GetCount(q);
                }

                using (var q = _sql.OpenQuery(typeof(AccreditationTrailer)))
                {
                    count += GetCount(q);
                }

                return count;
            });
        }

        public Task<RequestShipping> GetRequest(int num)
        {
            return Task.Run(() =>
            {
                using (var q = _sql.OpenQuery(typeof(RequestShipping)))
                {
                    // The result is null when no request has this id.
                    q.And($"id = {num}");
                    return _sql.Select<RequestShipping>(q).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Adds the pending-check filter to a query that the caller opened and still owns; the
        /// caller's using block disposes it.
        /// </summary>
        private int GetCount(SqlQuery q)
        {
            q.And("Confirm = 'false'");
            q.And("IsDeleted = 'false'");
            q.And("IsWait = 'false'");
            return _sql.Count(q);
        }

        private List<TableModel> SelectDrivers(List<AccreditationDriver> list)
        {
            var result = new List<TableModel>();
            // An empty list returns before any link or user lookup runs.
            if (list.Count == 0)
            {
                return result;
            }
            var driversIds = list.Select(x => x.Id).ToList();
            // Users for all drivers are fetched once and then matched to each driver through
            // Binding.
            var users = GetUsersForDrivers(driversIds);
            foreach (var driver in list)
            {
                // Column4 lists the names of the users bound to this driver, each followed by a
                // newline, e.g. users a and b give a\nb\n, and no bound user gives an empty
                // string.
                result.Add(new TableModel
                {
                    Column1 = driver.CreateDate.ToString(),
                    Column2 = "Водитель",
                    Column3 = driver.Surname + " " + driver.Name + " " + driver.MiddleName,
                    Column4 = users.Where(x => x.Binding.Contains(driver.Id)).Aggregate("",
                        (current, user) => current + (user.UserName + "\n")),
                    Index = driver.Id,
                    IsWait = driver.IsWait
                });
            }

            return result;
        }

        private List<TableModel> SelectTrucks(List<AccreditationTruck> list)
        {
            var result = new List<TableModel>();
            if (list.Count == 0)
            {
                return result;
            }
            var trucksIds = list.Select(x => x.Id).ToList();
            var users = GetUsersForTrucks(trucksIds);
            foreach (var truck in list)
            {
                // Column3 joins plate and brand with a space, and Column2 holds a fixed type label
                // that tells truck rows apart from driver and trailer rows in the merged list.
                result.Add(new TableModel
                {
                    Column1 = truck.CreateDate.ToString(),
                    Column2 = "Автомобиль",
                    Column3 = truck.Plate + " " + truck.Brand,
                    Column4 = users.Where(x => x.Binding.Contains(truck.Id)).Aggregate("",
                        (current, user) => current + (user.UserName + "\n")),
                    Index = truck.Id,
                    IsWait = truck.IsWait
                });
            }

            return result;
        }

        private List<TableModel> SelectTrailers(List<AccreditationTrailer> list)
        {
            var result = new List<TableModel>();
            if (list.Count == 0)
            {
                return result;
            }
            var trailersIds = list.Select(x => x.Id).ToList();
            var users = GetUsersForTrailers(trailersIds);
            foreach (var trailer in list)
            {
                // Trailer rows show only the plate in Column3; Column4 is built the same way as
                // for drivers and trucks.
                result.Add(new TableModel
                {
                    Column1 = trailer.CreateDate.ToString(),
                    Column2 = "Прицеп",
                    Column3 = trailer.Plate,
                    Column4 = users.Where(x => x.Binding.Contains(trailer.Id)).Aggregate("",
                        (current, user) => current + (user.UserName + "\n")),
                    Index = trailer.Id,
                    IsWait = trailer.IsWait
                });
            }
            
            return result;
        }

        public Task<AccreditationTruck> GetTruck(string plate)
        {
            return Task.Run(() =>
            {
                using (var q = _sql.OpenQuery(typeof(AccreditationTruck)))
                {
                    // The plate is escaped before it goes inside the quotes; the result is the
                    // first matching truck, or null.
                    q.And($"Plate = '{Escape(plate)}'");
                    return _sql.Select<AccreditationTruck>(q).FirstOrDefault();
                }
            });
        }

        public Task<AccreditationTrailer> GetTrailer(string plate)
        {
            return Task.Run(() =>
            {
                using (var q = _sql.OpenQuery(typeof(AccreditationTrailer)))
                {
                    // The plate is escaped the same way as in GetTruck; the result is the first
                    // matching trailer, or null.
                    q.And($"Plate = '{Escape(plate)}'");
                    return _sql.Select<AccreditationTrailer>(q).FirstOrDefault();
                }
            });
        }

        public List<User> GetUsersForTrucks(List<int> trucksId)
        {
            // Same steps as GetUsersForTrailers, with truck link rows and TruckId as the bound id.
            using (var query = _sql.OpenQuery(typeof(UserTruck)))
            {
                foreach (var id in trucksId)
                {
                    query.Or($"TruckId = {id}");
                }

                var userTrucks = _sql.Select<UserTruck>(query);
                var users = GetUsersByIds(userTrucks.Select(x => x.UserId).ToList());
                foreach (var user in users)
                {
                    user.Binding =
                        userTrucks.Where(x => x.UserId == user.Id).Select(x => x.TruckId).ToList();
                }

                return users;
            }
        }

        public List<User> GetUsersForDrivers(List<int> driversId)
        {
            // Same steps as GetUsersForTrailers, with driver link rows and DriverId as the bound
            // id.
            using (var query = _sql.OpenQuery(typeof(UserDriver)))
            {
                foreach (var id in driversId)
                {
                    query.Or($"DriverId = {id}");
                }

                var userDrivers = _sql.Select<UserDriver>(query);
                var users = GetUsersByIds(userDrivers.Select(x => x.UserId).ToList());
                foreach (var user in users)
                {
                    user.Binding =
                        userDrivers.Where(x => x.UserId == user.Id).Select(x => x.DriverId).ToList();
                }

                return users;
            }
        }

        public Task<List<RequestShippingDay>> GetRequestShippingDay(int requestId)
        {
            return Task.Run(() =>
            {
                using (var q = _sql.OpenQuery(typeof(RequestShippingDay)))
                {
                    // Selects every day row whose ShippingId equals the given request id.
                    q.And($"ShippingId = {requestId}");
                    return _sql.Select<RequestShippingDay>(q);
                }
            });
        }
    }
}
