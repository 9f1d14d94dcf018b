using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DalsaLor
{
	/// <summary>
	/// Wraps the native netCDF library for reading and writing gridded float variables;
	/// it doesn't do any dimension checking, so make sure your dim parameters are correct.
	/// </summary>
	internal class NetCDF
	{
		#region Constants and Enumerations

		private const byte NC_FILL_BYTE = 255;
		private const char NC_FILL_CHAR = (char)0;
		private const short NC_FILL_SHORT = -32767;
		private const int NC_FILL_INT = -2147483647;
		private const float NC_FILL_FLOAT = 9.9692099683868690E+36f;		/* near 15 * 2^119 = glibc "huge float" */
		private const double NC_FILL_DOUBLE = 9.9692099683868690E+36;	/* near 15 * 2^959 = glibc "huge double" */
		private const int NC_UNLIMITED = 0;
		private const int NC_GLOBAL= -1;

		/// <summary>
		/// Data types.
		/// </summary>
		public enum nc_type 
		{
			NC_BYTE = 1,
			NC_CHAR = 2,
			NC_SHORT = 3,
			NC_INT = 4,
			NC_FLOAT = 5,
			NC_DOUBLE = 6
		};

		/// <summary>
		/// Creation and open flags.
		/// </summary>
		public enum cmode
		{
			NC_NOWRITE	=	0x0000,	/**< Set read-only access for nc_open(). */

			NC_CLOBBER	=	0x0000,	/**< Destroy existing file. Mode flag for nc_create(). */
			NC_NOCLOBBER =	0x0004,	/**< Don't destroy existing file. Mode flag for nc_create(). */
			
			NC_FILL	=	0x0000,	/**< Argument to nc_set_fill() to clear NC_NOFILL */
			NC_NOFILL =	0x0100,	/**< Argument to nc_set_fill() to turn off filling of data. */

			NC_LOCK =	0x0400,	/**< Locking if HAVE_PREAD and HAVE_PWRITE are defined. */
			NC_SHARE =	0x0800,	/**< Share updates, limit cacheing. */

			NC_WRITE =	0x0001	/**< Set read-write access for nc_open(). */
		}

		/// <summary>
		/// Size limits.
		/// </summary>
		private enum netCDF_limits
		{
			NC_MAX_DIMS	=	10,		/**< max dimensions per file */
			NC_MAX_ATTRS =	2000,	/**< max global or per variable attributes */
			NC_MAX_VARS =	2000,	/**< max variables per file */
			NC_MAX_NAME =	128,	/**< max length of a name */
			NC_MAX_VAR_DIMS =	10	/**< max per variable dimensions */
		}
		#endregion

		#region Private Properties

		private string fileName;

		#endregion

		/// <summary>
		/// Converts an error code to its string equivalent.
		/// </summary>
		/// <param name="errorCode"></param>
		/// <returns></returns>
		public static string nc_strerror(int errorCode)
		{
			return Marshal.PtrToStringAnsi(nc_strerror_text(errorCode));
		}

		/// <summary>
		/// The library's own static text, which the caller must not free.
		/// </summary>
		[DllImport("netcdf.dll", EntryPoint = "nc_strerror")]
		private static extern IntPtr nc_strerror_text(int errorCode);

		#region Dataset functions.

		/// <summary>
		///  This function creates a new netCDF dataset, initializes it with delimiter
		///	info, and enters define mode.
		/// </summary>
		/// <param name="path">The path to the new file.</param>
		/// <param name="cmode">The creation mode.</param>
		/// <param name="ncid"></param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_create(string path, cmode cmode, out int ncid);
 		
		/// <summary>
		/// This function opens an existing netCDF dataset, leaving it intact.
		/// </summary>
		/// <param name="path">The path to the dataset to be opened.</param>
		/// <param name="cmode">The creation mode.</param>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_open(string path, cmode cmode, out int ncid);
		
		/// <summary>
		/// Puts an open netCDF dataset into define mode, so dimensions, variables, and 
		/// attributes can be added or renamed and attributes can be deleted.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_redef(int ncid);
		
		/// <summary>
		/// This function puts an open netCDF dataset into data mode. If the file is 
		/// created in define mode or put in define mode with nc_redef, it must be put 
		/// into data mode before any data can be read from it or written to it. There 
		/// is a harmless no-op error condition in data mode. It returns an error 
		/// converted by the strerror function.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_enddef(int ncid);

		/// <summary>
		/// This function synchronizes the in-memory state of an open netCDF dataset with
		/// that on disk. After an nc_sync, operating system buffers are transferred to
		/// the disk file.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_sync(int ncid);
		
		/// <summary>
		/// If the file was just created and is in define mode nc_sync throws an error.
		/// Here, the file is presumed to be a scratch file and is closed and removed.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_abort(int ncid);

		/// <summary>This function closes an open netCDF dataset. If the dataset is in 
		/// define mode, nc_enddef will be called before closing. It returns an error converted
		/// by the strerror function.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_close(int ncid);
		

		/// <summary>
		/// The function returns the number of dimensions, variables, and global attributes 
		/// defined by the netCDF dataset, and it returns the dimension number of the 
		/// dimension designated as the unlimited dimension, if there is one, else -1.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="numDimensions">Returns the number of dimensions in the netCDF ID.</param>
		/// <param name="numVars">Returns the number of variables in the netCDF ID.</param>
		/// <param name="numAttributes">Returns the number of global attributes in the netCDF ID.</param>
		/// <param name="unlimDimId">Returns the dimension ID of the unlimited dimension in the netCDF ID.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq(int ncid, 
										 out int numDimensions, 
										 out int numVars, 
										 out int numAttributes, 
										 out int unlimDimId);


		/// <summary>
		/// This function returns the number of dimensions defined in an opened netcdf file.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="numDimensions">Returns the number of dimensions in the netCDF data set, ncid.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_ndims(int ncid, out int numDimensions);

		/// <summary>
		/// This function returns the number of variables defined in an opened netCDF file.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="numVariables">Returns the The number of variables in the netCDF data set, ncid.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_nvars(int ncid, out int numVariables);

		/// <summary>
		/// This function returns the number of global attributes in a netcdf file.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="numAttributes">Returns the number of global attributes in the netCDF dataset.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_natts(int ncid, out int numAttributes);

		/// <summary>
		/// The function returns the dimension ID of the dimension designated as the 
		/// unlimited dimension, if there is one, else -1.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="unlimitedDimensionId">Returns the dimension ID, or -1 if the netCDF 
		/// dataset ncid has no unlimited dimension.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_unlimdim(int ncid, out int unlimitedDimensionId);
		#endregion

		#region Dimension Functions

		/// <summary>
		/// This function adds a new dimension to an open netCDF dataset in define mode. 
		/// It returns the dimension ID to the ID argument.
		/// </summary>
		/// <param name="ncid">The netCDF ID</param>
		/// <param name="name">Relative name.</param>
		/// <param name="length">The size of the dimension.  This is automatically pushed up to an
		/// unsigned int in the C++ code for interface.  If you put in a negative value you will get
		/// a big positive value.</param>
		/// <param name="id">The returned ID of the dimension.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_def_dim(int ncid, string name, int length, out int id);

		/// <summary>
		/// This function returns the length of a netCDF dimension.
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="dimid">Dimension ID.</param>
		/// <param name="dimLength">Returns the length of the dimension.
		/// For the unlimited dimension, this is the number of records written so far.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_dimlen(int ncid, int dimid, out UIntPtr dimLength);

		/// <summary>
		/// This function renames a netCDF dimension. If the new name is longer than the old name, the netCDF dataset must be in define mode.
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="dimid">Dimension ID.</param>
		/// <param name="name">The new relative name.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_rename_dim(int ncid, int dimid, string name);

		#endregion

		#region Attribute Operations

		/// <summary>
		/// This function copies an attribute from one netCDF dataset to another. It 
		/// can also be used to copy an attribute from one variable to another in the 
		/// same dataset.
		/// </summary>
		/// <param name="ncid_in">The netCDF ID input.</param>
		/// <param name="varid_in">Idenifies the variable in the input netCDF file (or input section of netCDF file if file name is the same as output file name) the attribute belongs to. Use NC_GLOBAL for a global attribute.</param>
		/// <param name="name">The name of the attribute to be copied. NC_GLOBAL for a global attribute.</param> 
		/// <param name="ncid_out">The netCDF ID output.</param>
		/// <param name="varid_out">Idenifies the variable in the output netCDF file (or output section of netCDF file if file name is the same as input file name) the attribute belongs to. Use NC_GLOBAL for a global attribute.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_copy_att(int ncid_in, 
											 int varid_in, 
											 string name, 
											 int ncid_out, 
											 int varid_out);

		/// <summary>
		/// Writes a text attribute.  The attribute will be written if the file is
		/// in define mode or is in data mode with the same netCDF ID as the one
		/// specified in the variableId parameter. 
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="varid">Identifies the variable the attribute 
		/// belongs to. Use NC_GLOBAL for a global attribute.</param>
		/// <param name="name">Attribute name.</param>
		/// <param name="attribute">The actual attribute.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_text(int ncid, 
												 int varid, 
												 string name, 
												 int attributeLength, 
												 string attribute);

		/// <summary>
		/// Reads an text attribute associated with a NetCDF variable.
		/// </summary>
		/// <param name="ncid">The NetCDF ID</param>
		/// <param name="varid">The variable ID.</param>
		/// <param name="name">Attribute name which you want to read.</param>
		/// <param name="attribute">Returns the attribute values.  Make sure that the memory
		/// you allocate is sufficient.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_get_att_text(int ncid, 
												 int varid, 
												 string name, 
												 StringBuilder attribute);

		/// <summary>
		/// Returns the number of values stored in an attribute.
		/// </summary>
		/// <param name="ncid">The NetCDF ID</param>
		/// <param name="varid">The variable ID.</param>
		/// <param name="name">Attribute name.</param>
		/// <param name="length">Returns the number of values in the attribute.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_attlen(int ncid, 
												int varid, 
												string name, 
												out UIntPtr length);

		/// <summary>
		/// Writes an float attribute.  The attribute will be written if the file is
		/// in define mode or is in data mode with the same netCDF ID as the one
		/// specified in the variableId paramater. 
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="varid">Identifies the variable the attribute 
		/// belongs to. Use NC_GLOBAL for a global attribute.</param>
		/// <param name="name">Attribute name.</param>
		/// <param name="type">Type of data to be written.</param>
		/// <param name="length">Length of data buffer.</param>
		/// <param name="attribute">Values to be written.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_float(int ncid, 
												  int varid, 
												  string name, 
												  nc_type type, 
												  int length,
												  [In] float[] attribute);

		/// <summary>
		/// Writes an double attribute.  The attribute will be written if the file is
		/// in define mode or is in data mode with the same netCDF ID as the one
		/// specified in the variableId paramater. 
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="varid">Identifies the variable the attribute 
		/// belongs to. Use NC_GLOBAL for a global attribute.</param>
		/// <param name="name">Attribute name.</param>
		/// <param name="type">Type of data to be written.</param>
		/// <param name="length">Length of data buffer.</param>
		/// <param name="attribute">Values to be written.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_double(int ncid, 
												  int varid, 
												  string name, 
												  nc_type type, 
												  int length,
												  [In] double[] attribute);

		
		#endregion

		#region Variable Functions

		/// <summary>
		/// Add a netCDF variable.  This function adds a new variable to an open netCDF 
		/// dataset. This function must be called while the netCDF dataset is in define 
		/// mode (call nc_redef). An error will be returned if a new variable is added 
		/// when the netCDF dataset is in data mode.
		/// </summary>
		/// <param name="ncid">The netCDF ID.</param>
		/// <param name="name">Variable name.</param>
		/// <param name="dataType">Type for the data.</param>
		/// <param name="ndims">Number of dimensions.</param>
		/// <param name="dimids">The dimension IDs by NC_MAX_VAR_DIMS length. For example, dim[0] = 5; dim[1] = 7.
		/// Each index cooresponds to a dimension, so the "lower" the index, the faster the changing the dimension.</param>
		/// <param name="varid">Returns the variable id.  This function sets varid to the 
		/// variableId of the newly created variable, which will be 
		/// one greater than the number of previously created variables 
		/// in the netCDF dataset.</param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_def_var(int ncid, 
											string name, 
											nc_type dataType, 
											int ndims, 
											[In] int[] dimids, 
											out int varid);


		[DllImport("netcdf.dll")]
		public static extern int nc_inq_var(int ncid,
											int varid,
											StringBuilder name,
											out nc_type dataType,
											out int numDims,
											[In,Out] int[] dimids,
											out int numAtts);

		/// <summary>
		/// This extracts the index for a variable given a string.
		/// </summary>
		/// <param name="ncid"></param>
		/// <param name="name"></param>
		/// <param name="varid"></param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varid(int ncid, string name, out int varid);

		/// <summary>
		/// This function does a reverse lookup of nc_inq_varid.
		/// </summary>
		/// <param name="ncid"></param>
		/// <param name="varid"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varname(int ncid, int varid, StringBuilder name);

		[DllImport("netcdf.dll")]
		public static extern int nc_inq_vartype(int ncid, int varid, out nc_type dataType);

		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varndims(int ncid, int varid, out int numDims);

		[DllImport("netcdf.dll")]
		public static extern int nc_inq_vardimid(int ncid, int varid, int[] dimids);

		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varnatts(int ncid, int varid, out int numAttributes);

		[DllImport("netcdf.dll")]
		public static extern int nc_rename_var(int ncid, int varid, string name);
		#endregion

		#region Put array operations

		[DllImport("netcdf.dll")]
		public static extern int nc_put_var_int(int ncid, int varid, int[] data);

		[DllImport("netcdf.dll")]
		public static extern int nc_get_var_int(int ncid, int varid, int[] data);

		[DllImport("netcdf.dll")]
		private static extern int nc_put_var_float(int ncid, int varid, float[] data);

		[DllImport("netcdf.dll")]
		private static extern int nc_get_var_float(int ncid, int varid, float[] data);

		[DllImport("netcdf.dll")]
		public static extern int nc_put_var_double(int ncid, int varid, double[] data);

		[DllImport("netcdf.dll")]
		public static extern int nc_get_var_double(int ncid, int varid, double[] data);
		
		#endregion


		public NetCDF(string fileName)
		{
			this.fileName = fileName;
		}

		/// <summary>
		/// Writes a variable into the netcdf file.
		/// </summary>
		/// <param name="ncid">The connection to the netcdf.</param>
		/// <param name="name">The name of the variable.</param>
		/// <param name="array3d">The data.</param>
		/// <param name="startDate">The date of the first timestep.</param>
		public static void writeVariable(int ncid, string name, float[, ,] array3d, Date startDate)
		{
			//
			// prepare to write
			//
			nc_redef(ncid);
			int[] dims = new int[3];
			nc_def_dim(ncid, "time", array3d.GetLength(2), out dims[0]);
			nc_def_dim(ncid, "y", array3d.GetLength(1), out dims[1]);
			nc_def_dim(ncid, "x", array3d.GetLength(0), out dims[2]);

			int varp;
			nc_def_var(ncid, name, nc_type.NC_FLOAT, 3, dims, out varp);
			nc_put_att_text(ncid, varp, "long_name", "stage".Length, "stage");
			nc_put_att_text(ncid, varp, "esri_pe_string", "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]".Length, "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]");
			nc_put_att_text(ncid, varp, "coordinates", "x y".Length, "x y");
			nc_put_att_text(ncid, varp, "grid_mapping", "transverse_mercator".Length, "transverse_mercator");
			nc_put_att_text(ncid, varp, "units", "cm".Length, "cm");

			int tmercp;
			int [] scalar = new int[1];
			nc_def_var(ncid, "transverse_mercator", nc_type.NC_INT, 0, scalar, out tmercp);
			nc_put_att_text(ncid, tmercp, "grid_mapping_name", "transverse_mercator".Length, "transverse_mercator");
			double [] longitude_of_central_meridian = { -81 };
			nc_put_att_double(ncid, tmercp, "longitude_of_central_meridian", nc_type.NC_DOUBLE, longitude_of_central_meridian.Length, longitude_of_central_meridian);
			double [] latitude_of_projection_origin = { 0 };
			nc_put_att_double(ncid, tmercp, "latitude_of_projection_origin", nc_type.NC_DOUBLE, latitude_of_projection_origin.Length, latitude_of_projection_origin);
			double [] scale_factor_at_central_meridian = { 0.9996 };
			nc_put_att_double(ncid, tmercp, "scale_factor_at_central_meridian", nc_type.NC_DOUBLE, scale_factor_at_central_meridian.Length, scale_factor_at_central_meridian);
			double [] false_easting = { 500000.0 };
			nc_put_att_double(ncid, tmercp, "false_easting", nc_type.NC_DOUBLE, false_easting.Length, false_easting);
			double [] false_northing = { 0.0 };
			nc_put_att_double(ncid, tmercp, "false_northing", nc_type.NC_DOUBLE, false_northing.Length, false_northing);

			int[] timeDims = { dims[0] };
			int timeVarp;
			nc_def_var(ncid, "time", nc_type.NC_INT, 1, timeDims, out timeVarp);
			nc_put_att_text(ncid, timeVarp, "long_name", "model timestep".Length, "model timestep");
			string timeUnits = "days since " + startDate.Year + "-" + Date.pad(startDate.Month, 2) +
				"-" + Date.pad(startDate.Day, 2) + "T12:00:00Z";
			nc_put_att_text(ncid, timeVarp, "units", timeUnits.Length, timeUnits);

			int[] yDims = { dims[1] };
			int yVarp;
			nc_def_var(ncid, "y", nc_type.NC_DOUBLE, 1, yDims, out yVarp);
			nc_put_att_text(ncid, yVarp, "long_name", "y coordinate of projection".Length, "y coordinate of projection");
			nc_put_att_text(ncid, yVarp, "standard_name", "projection_y_coordinate".Length, "projection_y_coordinate");
			nc_put_att_text(ncid, yVarp, "units", "m".Length, "m");

			int[] xDims = { dims[2] };
			int xVarp;
			nc_def_var(ncid, "x", nc_type.NC_DOUBLE, 1, xDims, out xVarp);
			nc_put_att_text(ncid, xVarp, "long_name", "x coordinate of projection".Length, "x coordinate of projection");
			nc_put_att_text(ncid, xVarp, "standard_name", "projection_x_coordinate".Length, "projection_x_coordinate");
			nc_put_att_text(ncid, xVarp, "units", "m".Length, "m");

			//
			// global attributes
			//
			nc_put_att_text(ncid, NC_GLOBAL, "Conventions", "CF-1.0".Length, "CF-1.0");
			nc_put_att_text(ncid, NC_GLOBAL, "Source_Software", "JALTAVIK NetCDF writer".Length, "JALTAVIK NetCDF writer");

			//
			// write
			//
			Console.WriteLine(nc_strerror(nc_enddef(ncid)));

			int[] timeData = new int[array3d.GetLength(2)];
			for(int i = 0; i < timeData.Length; i++)
			{
				timeData[i] = i;
			}

			nc_put_var_int(ncid, timeVarp, timeData);

			double[] yData = new double[array3d.GetLength(1)];
			yData[0] = 2790200;
			for(int i = 1; i < yData.Length; i++)
			{
				yData[i] = yData[i-1] + 400;
			}

			nc_put_var_double(ncid, yVarp, yData);

			double[] xData = new double[array3d.GetLength(0)];
			xData[0] = 463400;
			for(int i = 1; i < xData.Length; i++)
			{
				xData[i] = xData[i-1] + 400;
			}

			nc_put_var_double(ncid, xVarp, xData);

			Console.WriteLine(nc_strerror(nc_put_var_float(ncid, varp, flatten(array3d))));
		}

		/// <summary>
		/// Writes a variable without a time dimension into the netcdf file.
		/// </summary>
		/// <param name="ncid">The connection to the netcdf.</param>
		/// <param name="name">The name of the variable.</param>
		/// <param name="array2d">The data.</param>
		public static void writeVariableNoTime(int ncid, string name, float[,] array2d)
		{
			//
			// prepare to write
			//
			nc_redef(ncid);
			int[] dims = new int[2];
			nc_def_dim(ncid, "y", array2d.GetLength(1), out dims[0]);
			nc_def_dim(ncid, "x", array2d.GetLength(0), out dims[1]);

			int varp;
			nc_def_var(ncid, name, nc_type.NC_FLOAT, 2, dims, out varp);
			nc_put_att_text(ncid, varp, "long_name", "Everglades Depth Estimation Network (DRASARIO) Digital Elevation Model".Length, "Everglades Depth Estimation Network (DRASARIO) Digital Elevation Model");
			nc_put_att_text(ncid, varp, "esri_pe_string", "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]".Length, "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]");
			nc_put_att_text(ncid, varp, "coordinates", "x y".Length, "x y");
			nc_put_att_text(ncid, varp, "grid_mapping", "transverse_mercator".Length, "transverse_mercator");
			nc_put_att_text(ncid, varp, "units", "cm".Length, "cm");

			int tmercp;
			int [] scalar = new int[1];
			nc_def_var(ncid, "transverse_mercator", nc_type.NC_INT, 0, scalar, out tmercp);
			nc_put_att_text(ncid, tmercp, "grid_mapping_name", "transverse_mercator".Length, "transverse_mercator");
			double [] longitude_of_central_meridian = { -81 };
			nc_put_att_double(ncid, tmercp, "longitude_of_central_meridian", nc_type.NC_DOUBLE, longitude_of_central_meridian.Length, longitude_of_central_meridian);
			double [] latitude_of_projection_origin = { 0 };
			nc_put_att_double(ncid, tmercp, "latitude_of_projection_origin", nc_type.NC_DOUBLE, latitude_of_projection_origin.Length, latitude_of_projection_origin);
			double [] scale_factor_at_central_meridian = { 0.9996 };
			nc_put_att_double(ncid, tmercp, "scale_factor_at_central_meridian", nc_type.NC_DOUBLE, scale_factor_at_central_meridian.Length, scale_factor_at_central_meridian);
			double [] false_easting = { 500000.0 };
			nc_put_att_double(ncid, tmercp, "false_easting", nc_type.NC_DOUBLE, false_easting.Length, false_easting);
			double [] false_northing = { 0.0 };
			nc_put_att_double(ncid, tmercp, "false_northing", nc_type.NC_DOUBLE, false_northing.Length, false_northing);

			int[] yDims = { dims[0] };
			int yVarp;
			nc_def_var(ncid, "y", nc_type.NC_DOUBLE, 1, yDims, out yVarp);
			nc_put_att_text(ncid, yVarp, "long_name", "y coordinate of projection".Length, "y coordinate of projection");
			nc_put_att_text(ncid, yVarp, "standard_name", "projection_y_coordinate".Length, "projection_y_coordinate");
			nc_put_att_text(ncid, yVarp, "units", "m".Length, "m");

			int[] xDims = { dims[1] };
			int xVarp;
			nc_def_var(ncid, "x", nc_type.NC_DOUBLE, 1, xDims, out xVarp);
			nc_put_att_text(ncid, xVarp, "long_name", "x coordinate of projection".Length, "x coordinate of projection");
			nc_put_att_text(ncid, xVarp, "standard_name", "projection_x_coordinate".Length, "projection_x_coordinate");
			nc_put_att_text(ncid, xVarp, "units", "m".Length, "m");

			//
			// global attributes
			//
			nc_put_att_text(ncid, NC_GLOBAL, "Conventions", "CF-1.0".Length, "CF-1.0");
			nc_put_att_text(ncid, NC_GLOBAL, "Source_Software", "JALTAVIK NetCDF writer".Length, "JALTAVIK NetCDF writer");

			//
			// write
			//
			Console.WriteLine(nc_strerror(nc_enddef(ncid)));

			double[] yData = new double[array2d.GetLength(1)];
			yData[0] = 2790200;
			for(int i = 1; i < yData.Length; i++)
			{
				yData[i] = yData[i-1] + 400;
			}

			nc_put_var_double(ncid, yVarp, yData);

			double[] xData = new double[array2d.GetLength(0)];
			xData[0] = 463400;
			for(int i = 1; i < xData.Length; i++)
			{
				xData[i] = xData[i-1] + 400;
			}

			nc_put_var_double(ncid, xVarp, xData);

			Console.WriteLine(nc_strerror(nc_put_var_float(ncid, varp, flatten(array2d))));
		}

		public static MapInfo getMapInfo(int ncid)
		{
			int xVarp;
			if(nc_inq_varid(ncid, "X", out xVarp) != 0)
			{
				if(nc_inq_varid(ncid, "x", out xVarp) != 0)
				{
					throw new Exception("unable to find x variable, ncid: " + ncid);
				}
			}

			int yVarp;
			if(nc_inq_varid(ncid, "Y", out yVarp) != 0)
			{
				if(nc_inq_varid(ncid, "y", out yVarp) != 0)
				{
					throw new Exception("unable to find y variable, ncid: " + ncid);
				}
			}

			int[] xDims = new int[1];
			int[] yDims = new int[1];

			nc_inq_vardimid(ncid, xVarp, xDims);
			nc_inq_vardimid(ncid, yVarp, yDims);

			UIntPtr xLength;
			nc_inq_dimlen(ncid, xDims[0], out xLength);
			UIntPtr yLength;
			nc_inq_dimlen(ncid, yDims[0], out yLength);

			double[] xDoubles = new double[xLength.ToUInt32()];
			double[] yDoubles = new double[yLength.ToUInt32()];

			nc_get_var_double(ncid, xVarp, xDoubles);
			nc_get_var_double(ncid, yVarp, yDoubles);

			double cellSize = xDoubles[1]-xDoubles[0];

			double initialX = xDoubles[0]-(cellSize/2);
			double initialY = yDoubles[0]-(cellSize/2);

			return new MapInfo(initialX, initialY, cellSize);
		}

		public static List<Date> getDates(int ncid)
		{
			List<Date> dates = new List<Date>();

			int timeVarp;
			if(nc_inq_varid(ncid, "time", out timeVarp) != 0)
			{
				throw new Exception("unable to find time variable, ncid:" + ncid);
			}

			int[] timeDims = new int[1];

			nc_inq_vardimid(ncid, timeVarp, timeDims);

			UIntPtr timeLength;
			nc_inq_dimlen(ncid, timeDims[0], out timeLength);

			int[] timeInts = new int[timeLength.ToUInt32()];

			nc_get_var_int(ncid, timeVarp, timeInts);

			StringBuilder units = new StringBuilder(200);

			UIntPtr unitsLength;
			if(nc_inq_attlen(ncid, timeVarp, "units", out unitsLength) == 0)
			{
				units = new StringBuilder(new string(' ', checked((int)unitsLength.ToUInt64() + 1)));
				nc_get_att_text(ncid, timeVarp, "units", units);
			}

			string unitString = units.ToString();

			string[] dateParts = unitString.Split(' ', '-');
			Date firstDate = new Date(int.Parse(dateParts[2]), int.Parse(dateParts[3]), int.Parse(dateParts[4].Substring(0, 2)));
	
			foreach(int day in timeInts)
			{
				Date nextDate = firstDate;
				for(int i = 0; i != day; )
				{
					if(i < day)
					{
						nextDate = nextDate.next();
						i++;
					}
					else
					{
						nextDate = nextDate.previous();
						i--;
					}
				}
				dates.Add(nextDate);
			}

			return dates;
		}

		/// <summary>
		/// Reads a 3 dimensional numeric variable from a netcdf.
		/// </summary>
		/// <param name="ncid">The netcdf to read from.</param>
		/// <param name="name">The name of the variable.</param>
		/// <returns>The data.</returns>
		public static float[,,] readVariable3D(int ncid, string name)
		{
			int varp;
			if(nc_inq_varid(ncid, name, out varp) != 0)
			{
				throw new ArgumentException("unable to find " + name + " variable, ncid: " + ncid);
			}

			int numDims;
			nc_inq_varndims(ncid, varp, out numDims);

			if(numDims != 3)
			{
				throw new ArgumentException("number of dimensions must be 3");
			}

			nc_type dataType;
			nc_inq_vartype(ncid, varp, out dataType);

			if(dataType != nc_type.NC_FLOAT)
			{
				throw new ArgumentException("type must be float");
			}

			int[] dims = new int[numDims];
			nc_inq_vardimid(ncid, varp, dims);

			int[] dimLengths = new int[numDims];
			for(int i = 0; i < numDims; i++)
			{
				UIntPtr dimLength;
				nc_inq_dimlen(ncid, dims[i], out dimLength);
				dimLengths[i] = (int)dimLength.ToUInt32();
			}

			float[] flatData = new float[dimLengths[0]*dimLengths[1]*dimLengths[2]];

			nc_get_var_float(ncid, varp, flatData);

			return unflatten(flatData, dimLengths[2], dimLengths[1]);
		}

		/// <summary>
		/// Reads a 2 dimensional numeric variable from a netcdf.
		/// </summary>
		/// <param name="ncid">The netcdf to read from.</param>
		/// <param name="name">The name of the variable.</param>
		/// <returns>The data.</returns>
		public static float[,] readVariable2D(int ncid, string name)
		{
			int varp;
			if(nc_inq_varid(ncid, name, out varp) != 0)
			{
				throw new ArgumentException("unable to find " + name + " variable, ncid: " + ncid);
			}

			int numDims;
			nc_inq_varndims(ncid, varp, out numDims);

			if(numDims != 2)
			{
				throw new ArgumentException("number of dimensions must be 2");
			}

			nc_type dataType;
			nc_inq_vartype(ncid, varp, out dataType);

			if(dataType != nc_type.NC_FLOAT)
			{
				throw new ArgumentException("type must be float");
			}

			int[] dims = new int[numDims];
			nc_inq_vardimid(ncid, varp, dims);

			int[] dimLengths = new int[numDims];
			for(int i = 0; i < numDims; i++)
			{
				UIntPtr dimLength;
				nc_inq_dimlen(ncid, dims[i], out dimLength);
				dimLengths[i] = (int)dimLength.ToUInt32();
			}

			float[] flatData = new float[dimLengths[0]*dimLengths[1]];

			nc_get_var_float(ncid, varp, flatData);

			return unflatten(flatData, dimLengths[1]);
		}

		/// <summary>
		/// converts a 3d array into a 1d array
		/// </summary>
		/// <param name="array3d">the 3d array with some alterations</param>
		/// <returns>the 1d array</returns>
		public static float[] flatten(float[,,] array3d)
		{
			float[] array = new float[array3d.Length];

			int tdim = array3d.GetLength(2);
			int ydim = array3d.GetLength(1);
			int xdim = array3d.GetLength(0);

			int count = 0;
			for(int t = 0; t < tdim; t++)
			{
				for(int y = 0; y < ydim; y++)
				{
					for(int x = 0; x < xdim; x++)
					{
						array[count++] = array3d[x, ydim-1-y, t];
					}
				}
			}

			return array;
		}

		/// <summary>
		/// converts a 2d array into a 1d array
		/// </summary>
		/// <param name="array2d">the 2d array with some alterations</param>
		/// <returns>the 1d array</returns>
		public static float[] flatten(float[,] array2d)
		{
			float[] array = new float[array2d.Length];

			int ydim = array2d.GetLength(1);
			int xdim = array2d.GetLength(0);

			int count = 0;
			for(int y = 0; y < ydim; y++)
			{
				for(int x = 0; x < xdim; x++)
				{
					array[count++] = array2d[x, ydim-1-y];
				}
			}

			return array;
		}

		/// <summary>
		/// converts a 1d array to a 3d array
		/// </summary>
		/// <param name="array1d">the 1d array</param>
		/// <param name="dim0size">the size of the first dimension</param>
		/// <param name="dim1size">the size of the second dimension</param>
		/// <returns>the 3d array with some alterations</returns>
		private static float[,,] unflatten(float[] array1d, int dim0size, int dim1size)
		{
			if(array1d.Length % (dim0size*dim1size) != 0)
			{
				throw new ArgumentException("dim0size and dim1size specified would result in an incomplete dimension");
			}

			float[,,] array = new float[dim0size, dim1size, array1d.Length/(dim0size*dim1size)];

			int tdim = array.GetLength(2);
			int ydim = array.GetLength(1);
			int xdim = array.GetLength(0);

			int count = 0;
			for(int t = 0; t < tdim; t++)
			{
				for(int y = 0; y < ydim; y++)
				{
					for(int x = 0; x < xdim; x++)
					{
						array[x, ydim-1-y, t] = array1d[count++];
					}
				}
			}

			return array;
		}

		/// <summary>
		/// converts a 1d array to a 2d array
		/// </summary>
		/// <param name="array1d">the 1d array</param>
		/// <param name="dim0size">the size of the first dimension</param>
		/// <returns>the 2d array</returns>
		private static float[,] unflatten(float[] array1d, int dim0size)
		{
			if(array1d.Length % dim0size != 0)
			{
				throw new ArgumentException("dim0size specified would result in an incomplete dimension");
			}

			float[,] array = new float[dim0size, array1d.Length/dim0size];

			int ydim = array.GetLength(1);
			int xdim = array.GetLength(0);

			for(int y = 0; y < ydim; y++)
			{
				for(int x = 0; x < xdim; x++)
				{
					array[x, ydim-1-y] = array1d[y*xdim+x];
				}
			}

			return array;
		}

		public static bool CheckDll()
		{
			try
			{
				nc_strerror(0);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool CheckVariable(int ncid, string variableName)
		{
			int nvarsp;
			nc_inq_nvars(ncid, out nvarsp);

			StringBuilder name = new StringBuilder(200);
			for(int i = 0; i < nvarsp; i++)
			{
				nc_inq_varname(ncid, i, name);
				if(name.ToString().Equals(variableName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

	}
}
