using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
	/// <summary>
	/// Holds the scanned computers and the data store log in memory, and saves, reloads and unloads
	/// them as one store.
	/// </summary>
	public interface IDataStore
	{
		/// <summary>
		/// Gets the data store instance.
		/// </summary>
		DataStoreModel DataStoreInstance { get; }

		/// <summary>
		/// Gets the computers.
		/// </summary>
		List<Computer> Computers { get; }

		/// <summary>
		/// Gets the log.
		/// </summary>
		List<DataStoreLogItem> Log { get; }

		/// <summary>
		/// Gets the data store.
		/// </summary>
		string DATASTORE { get; }

		/// <summary>
		/// Gets the data store folder path.
		/// </summary>
		string DATASTOREFOLDERPATH { get; }

		/// <summary>
		/// Adds the data store log.
		/// </summary>
		/// <param name="logItem">The log item.</param>
		void AddDataStoreLog(DataStoreLogItem logItem);

		/// <summary>
		/// Adds the computer.
		/// </summary>
		/// <param name="computer">The computer.</param>
		void AddComputer(Computer computer);

		/// <summary>
		/// Gets the computer.
		/// </summary>
		/// <param name="computer">The computer.</param>
		/// <returns></returns>
		Computer GetComputer(Computer computer);

		/// <summary>
		/// Gets the computer.
		/// Seperate overloaded method used for interacting with DiscoveryResults that aren't Computer objects
		/// </summary>
		/// <param name="nameFromDiscovery">The name from discovery.</param>
		/// <param name="nameFromWmi">The name from WMI.</param>
		/// <param name="connectedIpAddress">The connected ip address.</param>
		/// <returns></returns>
		Computer GetComputer(string nameFromDiscovery, string nameFromWmi, string connectedIpAddress);

		/// <summary>
		/// Compares fromComputer to toComputer for equivalence then merges.
		/// Useful when parsing new data 
		/// to determine if it is an update to an existing record in the data store.
		/// Returns merged computer object or null if not found.
		/// </summary>
		/// <param name="fromComputer">From computer.</param>
		/// <param name="toComputer">The computer from WMI.</param>
		/// <returns></returns>
		Computer MergeComputerHeader(Computer fromComputer, Computer toComputer);

		/// <summary>
		/// Reloads the data store.
		/// </summary>
		void ReloadDataStore(bool saveIfChanges);

		/// <summary>
		/// Removes the computer.
		/// </summary>
		/// <param name="computer">The computer.</param>
		void RemoveComputer(Computer computer);

		/// <summary>
		/// Removes the computers.
		/// </summary>
		/// <param name="computers">The computers.</param>
		void RemoveComputers(IEnumerable<Computer> computers);

		/// <summary>
		/// Removes the non scanned computers.
		/// </summary>
		int RemoveNonScannedComputers();

		/// <summary>
		/// Removes the old computers.
		/// </summary>
		/// <param name="days">days not scanned</param>
		int RemoveOldComputers(int days);

		/// <summary>
		/// Saves the data store.
		/// </summary>
		void SaveDataStore();

		/// <summary>
		/// Removes the computers from memory, optionally saving first.
        /// </summary>
        /// <param name="saveIfChanges">If true, save the data store if there are unsaved changes. If false, user will be prompted on exit.</param>
		void UnloadDataStore(bool saveIfChanges);

		/// <summary>
		/// Validates the data store path.
		/// </summary>
		/// <returns></returns>
		bool ValidateDataStorePath();
	}
}
