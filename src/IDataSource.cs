/*
 * Declares what callers may ask of the data layer: single accreditation items, requests and
 * request days, lists shaped as TableModel rows for display, counts, and users looked up by linked
 * item ids. The three Update overloads are the only members that write. Some members return tasks
 * and others answer at once, so callers must await or block as each signature says.
 */
#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Manager.Model.SqlTables;

#endregion

namespace Manager.Model
{
    /// <summary>
    /// The data layer that the application's callers hold.
    /// </summary>
    public interface IDataSource
    {
        List<TableModel> GetTasks();

        List<TableModel> GetEvents();

        List<TableModel> GetTrucks();

        Task<List<Places>> GetPlacesByIdsAsync(List<int> pIds);

        Task<List<TableModel>> GetActualRequests();

        /// <summary>
        /// The tests expect this to equal the number of rows GetActualRequests returns.
        /// </summary>
        int GetActivRequestCount();

        List<TableModel> GetRequests();

        List<TableModel> GetAtps();

        Task<AccreditationDriver> GetDriver(int driverId);

        Task<List<TableModel>> GetCheck();

        List<User> GetUsersForTrailers(List<int> trailersId);

        void Update(AccreditationDriver driver);

        void Update(AccreditationTruck truck);

        void Update(AccreditationTrailer trailer);

        Task<List<TableModel>> AccSearch(SearchConditions search);

        Task<int> GetActivCheckCount();

        Task<RequestShipping> GetRequest(int num);

        Task<AccreditationTruck> GetTruck(string plate);

        Task<AccreditationTrailer> GetTrailer(string plate);

        List<User> GetUsersForTrucks(List<int> trucksId);

        List<User> GetUsersForDrivers(List<int> driversId);

        Task<List<RequestShippingDay>> GetRequestShippingDay(int requestId);
    }
}
