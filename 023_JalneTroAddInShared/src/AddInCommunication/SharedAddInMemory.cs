using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace JalneTro.AddIn.Shared.AddInCommunication
{
	/// <summary>
	/// Fixed-layout block of six 4-byte slots shared between add-in instances; every read and write
	/// should hold AcquireLock.
	/// </summary>
	public class SharedAddInMemory
	{
		private const string SharedAddInMemoryMutexId = "23EC2A16-6DE5-44B9-872F-A029466371DC_mutex";
		private const string SharedAddInMemoryFileId = "23EC2A16-6DE5-44B9-872F-A029466371DC_file";
		/// <summary>
		/// Total size of shared memory (bytes).
		/// </summary>
		private const long SharedMemorySize = 24;
		/// <summary>
		/// Position of Add In count parameter (bytes).
		/// </summary>
		private const long AddInCountPosition = 0;
		/// <summary>
		/// Position of close state parameter (bytes).
		/// </summary>
		private const long CloseStatePosition = 4;
		/// <summary>
		/// Position of 'IsSecondSave' parameter (bytes).
		/// </summary>
		private const long IsSecondSavePosition = 8;
		/// <summary>
		/// Position of 'RequiresSecondSave' parameter (bytes).
		/// </summary>
		private const long RequiresSecondSavePosition = 12;
		/// <summary>
		/// Position of save state parameter (bytes).
		/// </summary>
		private const long SaveStatePosition = 16;
		/// <summary>
		/// Position of the 'ClosePending' parameter (bytes).
		/// </summary>
		private const long ClosePendingPosition = 20;
		/// <summary>
		/// Memory mapped view accessor of shared memory.
		/// </summary>
		private readonly MemoryMappedViewAccessor sharedMemory;
		/// <summary>
		/// Mutex for synchronized access to shared memory.
		/// </summary>
		private readonly Mutex synchronizationMutex;

		private readonly MemoryMappedFile underlyingFile;

		/// <summary>
		/// Initializes a new instance of the SharedAddInMemory class for first AddIn.
		/// </summary>
		public SharedAddInMemory(out bool newlyCreated)
		{
			// Both names come from the same helper and scope so every instance maps the same
			// memory and mutex.
			var globalMutexId = AddInCommunicationPrimitives.GetIdForScope(SharedAddInMemoryMutexId, SynchronizationScope.Process, IntPtr.Zero);
			var globalMemoryId = AddInCommunicationPrimitives.GetIdForScope(SharedAddInMemoryFileId, SynchronizationScope.Process, IntPtr.Zero);

			this.underlyingFile = MemoryMappedFile.CreateOrOpen(globalMemoryId, SharedMemorySize, MemoryMappedFileAccess.ReadWrite);
			this.sharedMemory = this.underlyingFile.CreateViewAccessor();
			// Whoever creates the mutex initialises the memory; later instances keep the values
			// already there.
			this.synchronizationMutex = new Mutex(false, globalMutexId, out newlyCreated);
			if (!newlyCreated)
			{
				return;
			}

			using (this.AcquireLock())
			{
				// Initialize with default values.
				this.AddInCount = 0;
				this.CloseState = 0;
				this.SaveState = 0;
				this.IsSecondSave = false;
				this.ClosePending = false;
			}
		}

		/// <summary>
		/// Initializes a new instance of the SharedAddInMemory class based on a handle.
		/// </summary>
		/// <param name="ptr">Handle of the outlook application</param>
		/// <param name="newlyCreated">bool</param>
		public SharedAddInMemory(IntPtr ptr, out bool newlyCreated)
		{
			// Names are derived from the given handle, so instances sharing that handle share one
			// memory block.
			var localId = AddInCommunicationPrimitives.GetIdForScope(SharedAddInMemoryMutexId, SynchronizationScope.Process, ptr);
			var localMemoryId = AddInCommunicationPrimitives.GetIdForScope(SharedAddInMemoryFileId, SynchronizationScope.Process, ptr);

			this.underlyingFile = MemoryMappedFile.CreateOrOpen(localMemoryId, SharedMemorySize, MemoryMappedFileAccess.ReadWrite);
			this.sharedMemory = this.underlyingFile.CreateViewAccessor();
			this.synchronizationMutex = new Mutex(false, localId, out newlyCreated);
			if (!newlyCreated)
			{
				// Increment add in instance count.
				using (this.AcquireLock())
				{
					// Each later instance adds itself to the count under the lock to avoid lost
					// updates.
					this.AddInCount++;
				}

				return;
			}

			// Initialize to known state.
			using (this.AcquireLock())
			{
				// The creating instance counts itself as the first add-in.
				this.AddInCount = 1;
				this.CloseState = 0;
				this.SaveState = 0;
				this.IsSecondSave = false;
				this.ClosePending = false;
			}
		}

		/// <summary>
		/// Acquires the lock on the memory.
		/// </summary>
		/// <returns>Handle that releases lock when disposed.</returns>
		public IDisposable AcquireLock()
		{
			// The lock is held until the returned handle is disposed, so callers should use it in
			// a using block.
			return new MutexLock(this.synchronizationMutex);
		}

		#region Synchronized Read/Write Access

		/// <summary>
		/// Access property for the number of AddIns that currently reference the SharedAddInMemory.
		/// </summary>
		/// <remarks>Synchronized read/write access to shared memory.</remarks>
		/// <example>
		/// Accessing AddInCount requires a mutex lock on shared memory.
		/// <code>
		/// using (this.AcquireLock())
		/// {
		///   // Get value:
		///   int value = this.AddInCount;
		///   // Set value:
		///   this.AddInCount = value;
		/// }
		/// </code>
		/// </example>
		public int AddInCount
		{
			get { return this.sharedMemory.ReadInt32(AddInCountPosition); }

			set { this.sharedMemory.Write(AddInCountPosition, value); }
		}

		/// <summary>
		/// Access property for the close state.
		/// </summary>
		/// <remarks>Synchronized read/write access to shared memory.</remarks>
		/// <example>
		/// Accessing CloseState requires a mutex lock on shared memory.
		/// <code>
		/// using (this.AcquireLock())
		/// {
		///   // Get value:
		///   int value = this.CloseState;
		///   // Set value:
		///   this.CloseState = value;
		/// }
		/// </code>
		/// </example>
		public int CloseState
		{
			get { return this.sharedMemory.ReadInt32(CloseStatePosition); }

			set { this.sharedMemory.Write(CloseStatePosition, value); }
		}

		/// <summary>
		/// Access property for the second save state.
		/// </summary>
		/// <remarks>Synchronized read/write access to shared memory.</remarks>
		/// <example>
		/// Accessing IsSecondSave requires a mutex lock on shared memory.
		/// <code>
		/// using (this.AcquireLock())
		/// {
		///   // Get value:
		///   bool value = this.IsSecondSave;
		///   // Set value:
		///   this.IsSecondSave = value;
		/// }
		/// </code>
		/// </example>
		public bool IsSecondSave
		{
			// Booleans occupy one byte at the start of their 4-byte slot.
			get { return this.sharedMemory.ReadBoolean(IsSecondSavePosition); }
			set { this.sharedMemory.Write(IsSecondSavePosition, value); }
		}

		/// <summary>
		/// Access property for the second save requirement flag.
		/// </summary>
		/// <remarks>Synchronized read/write access to shared memory.</remarks>
		/// <example>
		/// Accessing RequiresSecondSave requires a mutex lock on shared memory.
		/// <code>
		/// using (this.AcquireLock())
		/// {
		///   // Get value:
		///   bool value = this.RequiresSecondSave;
		///   // Set value:
		///   this.RequiresSecondSave = value;
		/// }
		/// </code>
		/// </example>
		public bool RequiresSecondSave
		{
			get { return this.sharedMemory.ReadBoolean(RequiresSecondSavePosition); }
			set { this.sharedMemory.Write(RequiresSecondSavePosition, value); }
		}

		public bool ClosePending
		{
			get { return this.sharedMemory.ReadBoolean(ClosePendingPosition); }
			set { this.sharedMemory.Write(ClosePendingPosition, value); }
		}

		/// <summary>
		/// Access property for the save state.
		/// </summary>
		/// <remarks>Synchronized read/write access to shared memory.</remarks>
		/// <example>
		/// Accessing SaveState requires a mutex lock on shared memory.
		/// <code>
		/// using (this.AcquireLock())
		/// {
		///   // Get value:
		///   int value = this.SaveState;
		///   // Set value:
		///   this.SaveState = value;
		/// }
		/// </code>
		/// </example>
		public int SaveState
		{
			get { return this.sharedMemory.ReadInt32(SaveStatePosition); }

			set { this.sharedMemory.Write(SaveStatePosition, value); }
		}

		#endregion
	}
}
