namespace Selnotec.My.IO {
	/// <summary>
	/// A file size in its largest whole unit, as given by <see cref="IOHelper.FormatFileSize"/>.
	/// </summary>
	public class FileSizeInfo {
		#region Constructors
		public FileSizeInfo(double size, string unit) {
			this.Size = size;
			this.Unit = unit;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The size in <see cref="Unit"/>, rounded to two decimals.
		/// </summary>
		public double Size { get; private set; }

		/// <summary>
		/// "Bytes", "KB", "MB" or "GB"; the "FileSize" + Unit labels name it.
		/// </summary>
		public string Unit { get; private set; }
		#endregion
	}
}
