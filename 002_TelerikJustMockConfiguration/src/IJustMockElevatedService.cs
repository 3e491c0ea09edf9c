/*
 * Defines a WCF service contract that exposes registry writes and deletions, symbolic link
 * creation, file deletion, directory creation, configuration cleanup and a Metro app permission
 * step as remote calls. Registry operations come in pairs with 32 and 64 suffixes that take
 * identical arguments. Writes and link creation return a success flag, while deletions and the
 * other operations return nothing.
 */
using System.ServiceModel;
using Win = Microsoft.Win32;

namespace Telerik.JustMock.Configuration
{
	[ServiceContract(Namespace = "http://vendor.example/justmock/2013.3/")]
	interface IJustMockElevatedService
	{
		[OperationContract]
		void CleanOldConfiguration();

		[OperationContract]
		void AllowJustMockProfilerExecutionFromMetroApp();

		[OperationContract]
		bool WriteRegistryString32(Win.RegistryHive hive, string key, string valueName, string value);
		[OperationContract]
		bool WriteRegistryString64(Win.RegistryHive hive, string key, string valueName, string value);

		[OperationContract]
		void DeleteRegistryValue32(Win.RegistryHive hive, string key, string valueName);
		[OperationContract]
		void DeleteRegistryValue64(Win.RegistryHive hive, string key, string valueName);

		[OperationContract]
		void DeleteRegistryKey32(Win.RegistryHive hive, string key);
		[OperationContract]
		void DeleteRegistryKey64(Win.RegistryHive hive, string key);

		[OperationContract]
		bool CreateSymbolicLink(string symlinkFileName, string targetFileName);

		[OperationContract]
		void DeleteFile(string path);

		[OperationContract]
		void CreateDirectory(string path);
	}
}
