/*
 * Exchanges data with a press machine through an OLE DB database whose connection string and
 * related codes come from AppSettings. Each public operation gets a new connection from
 * _getConnection, which checks every required setting first, then opens it, runs one command and
 * closes it. Write inserts one row of control values into SCRITTURA, GetWritings reads SCRITTURA
 * back and returns the last row read, and GetReadings returns LETTURA rows newest first,
 * optionally filtered by Timestamp and capped by TOP. Rows map by column position into
 * IF_PRESSA_SCRITTURA and IF_PRESSA_LETTURA, with database nulls becoming null properties.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Threading.Tasks;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.IF_PRESSA
{

		/// <summary>
		/// Holds no fields: every property read calls AppSettings.GetValue again, so a changed
		/// setting takes effect on the next operation.
		/// </summary>
		public static class IF_PRESSAManager
		{

				public static bool IsConnected {
						get { return AppSettings.GetValue<bool>("CyroNor.IF_PRESSA.IsConnected"); }
				}

				public static string DBConnectionString {
						get { return AppSettings.GetValue<string>("CyroNor.IF_PRESSA.DBConnectionString"); }
				}



				public static string CodMacchina {
						get { return AppSettings.GetValue<string>("CyroNor.IF_PRESSA.CodMacchina"); }
				}

				public static string CodDeposito {
						get { return AppSettings.GetValue<string>("CyroNor.IF_PRESSA.CodDeposito"); }
				}

				public static string CodArticolo {
						get { return AppSettings.GetValue<string>("CyroNor.IF_PRESSA.CodArticolo"); }
				}

				public static string CodFamigliaProdotto {
						get { return AppSettings.GetValue<string>("CyroNor.IF_PRESSA.CodFamigliaProdotto"); }
				}


				/// <summary>
				/// The setting is read as an int and widened to decimal, so the result never has a
				/// fractional part; a value of zero fails the check in _getConnection.
				/// </summary>
				public static decimal PesoUnitarioBalla {
						get { return AppSettings.GetValue<int>("CyroNor.IF_PRESSA.PesoUnitarioBalla"); }
				}



				/// <summary>
				/// Checks the settings in a fixed order and throws on the first one that fails. It
				/// returns an unopened connection that the caller must open and close. The catch
				/// rethrows a plain Exception that carries only the original message.
				/// </summary>
				private static OleDbConnection _getConnection() {
						try {
								//check dati
								if (!IsConnected) {
										throw new Exception("IF_PRESSA Non Attivo");
								}
								if (String.IsNullOrWhiteSpace(DBConnectionString)) {
										throw new Exception("Stringa connessione Database mancante");
								}
								// Every one of these settings must be present before any read or
								// write can run, even though none of them is used in the queries
								// below.
								if (MathExtensions.IsNullOrZero(PesoUnitarioBalla)) {
										throw new Exception("PesoUnitarioBalla mancante");
								}
								if (String.IsNullOrWhiteSpace(CodFamigliaProdotto)) {
										throw new Exception("COdFamigliaProdotto mancante");
								}
								if (String.IsNullOrWhiteSpace(CodArticolo)) {
										throw new Exception("COdArticolo mancante");
								}
								if (String.IsNullOrWhiteSpace(CodMacchina)) {
										throw new Exception("CodMacchina mancante");
								}
								if (String.IsNullOrWhiteSpace(CodDeposito)) {
										throw new Exception("CodDeposito mancante");
								}

								var conn = new OleDbConnection(DBConnectionString);
								return conn;
						} catch (Exception ex) {
								throw new Exception(ex.Message);
						}
				}


				/// <summary>
				/// _getConnection is called before the try block, so a settings error reaches the
				/// caller directly. A null argument returns false without opening the connection;
				/// otherwise the method returns true after one row is inserted.
				/// </summary>
				public static bool Write(IF_PRESSA_SCRITTURA scrittura) {
						var conn = _getConnection();
						try {
								//esegui scrittura
								if (scrittura == null) return false;
								conn.Open();

								// The command starts with empty text; the query is assigned after
								// the parameters are added.
								OleDbCommand command = new OleDbCommand("", conn);
								var updateQuery = $"INSERT INTO SCRITTURA (AbilitazioneMarciaDaEsterno, AbilitazioneStopDaEsterno,WatchdogReceive,P3_PS_STRETTOIO1,P3_PS_STRETTOIO2,P3_LUNGH_BALLA,P3_GIRI_ANNOD) VALUES(?,?,?,?,?,?,?)";
								// OLE DB binds ? placeholders by position, not by name, so these
								// Add calls must follow the column order in the INSERT. The
								// (object) cast lets ?? replace a null nullable with DBNull.Value,
								// so a null WatchdogReceive stores a database null.
								command.Parameters.Add(new OleDbParameter("AbilitazioneMarciaDaEsterno", (object)scrittura.AbilitazioneMarciaDaEsterno ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("AbilitazioneStopDaEsterno", (object)scrittura.AbilitazioneStopDaEsterno ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("WatchdogReceive", (object)scrittura.WatchdogReceive ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("P3_PS_STRETTOIO1", (object)scrittura.P3_PS_STRETTOIO1 ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("P3_PS_STRETTOIO2", (object)scrittura.P3_PS_STRETTOIO2 ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("P3_LUNGH_BALLA", (object)scrittura.P3_LUNGH_BALLA ?? DBNull.Value));
								command.Parameters.Add(new OleDbParameter("P3_GIRI_ANNOD", (object)scrittura.P3_GIRI_ANNOD ?? DBNull.Value));

								command.CommandText = updateQuery;
								command.ExecuteNonQuery();
								command.Dispose();
								conn.Close();
								return true;
						} catch (Exception ex) {
								// The connection is closed only if it was opened, because the
								// failure may have happened before or during Open.
								if (conn.State != System.Data.ConnectionState.Closed) {
										conn.Close();
								}
								throw new Exception(ex.Message);
						}
				}



				/// <summary>
				/// Contains no await, so it runs synchronously and returns a completed task. It
				/// returns null when SCRITTURA is empty. Columns are read by position 0 to 6, which
				/// assumes SELECT * yields them in the same order as Write's column list.
				/// </summary>
				public static async Task<IF_PRESSA_SCRITTURA> GetWritings() {
						var conn = _getConnection();
						try {
								conn.Open();
								var readQuery = "Select * from SCRITTURA";

								OleDbDataReader reader;
								IF_PRESSA_SCRITTURA insert = null;


								OleDbCommand command = new OleDbCommand(readQuery, conn);
								reader = command.ExecuteReader();

								// Call Read before accessing data.
								while (reader.Read()) {

										var s = new IF_PRESSA_SCRITTURA() {
												AbilitazioneMarciaDaEsterno = reader.IsDBNull(0) ? (bool?)null : reader.GetBoolean(0),
												AbilitazioneStopDaEsterno = reader.IsDBNull(1) ? (bool?)null : reader.GetBoolean(1),
												WatchdogReceive = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2),
												P3_PS_STRETTOIO1 = reader.IsDBNull(3) ? (int?)null : reader.GetInt32(3),
												P3_PS_STRETTOIO2 = reader.IsDBNull(4) ? (int?)null : reader.GetInt32(4),
												P3_LUNGH_BALLA = reader.IsDBNull(5) ? (int?)null : reader.GetInt32(5),
												P3_GIRI_ANNOD = reader.IsDBNull(6) ? (int?)null : reader.GetInt32(6)
										};

										// Each row overwrites the previous one, so with three rows
										// the third row read is returned; the query has no ORDER
										// BY, so which row is last depends on the provider.
										insert = s;
								}


								// Call Close when done reading.
								reader.Close();
								command.Dispose();
								conn.Close();
								return insert;

						} catch (Exception ex) {
								// The connection is closed unconditionally here; the reader and
								// command are not closed on this path.
								conn.Close();
								throw new Exception(ex.Message);
						}
				}


				/// <summary>
				/// Both bounds are inclusive. A limit of 0 adds no TOP clause and returns every
				/// matching row.
				/// </summary>
				public static async Task<List<IF_PRESSA_LETTURA>> GetReadings(DateTime? from = null, DateTime? to = null,int limit=0) {
						var conn = _getConnection();

						try {
								conn.Open();

								OleDbDataReader reader;
								List<IF_PRESSA_LETTURA> inserts = new List<IF_PRESSA_LETTURA>();

								string where=string.Empty;
								// Only the bounds that were given produce a condition. With both
								// given, the clause is " WHERE Timestamp >= ?   AND   Timestamp <=
								// ?"; with only to given, it is " WHERE   Timestamp <= ?". The
								// extra spaces do no harm.
								if (from!=null || to!=null) {
									where =
											" WHERE " +
											(from != null ? "Timestamp >= ?" : string.Empty) +
											" " +
											((from != null && to != null) ? " AND " : string.Empty) +
											" " +
											(to != null ? "Timestamp <= ?" : string.Empty);
								}


								// For limit 50 and both bounds, the text is "SELECT TOP 50 * FROM
								// LETTURA WHERE ... ORDER BY Timestamp DESC", so TOP keeps the 50
								// newest matching rows.
								OleDbCommand command = new OleDbCommand(
										"SELECT " +
										(limit != 0 ? $"TOP {limit}" : string.Empty) +
										" * FROM LETTURA" + where +
										" ORDER BY Timestamp DESC", conn);
								// Parameters are added from first, then to, matching the order of
								// the placeholders in the WHERE clause.
								if (from != null) {
										command.Parameters.Add(new OleDbParameter("from", from.Value));
								}
								if (to != null) {
										command.Parameters.Add(new OleDbParameter("to", to.Value));
								}
								reader = command.ExecuteReader();

								// Call Read before accessing data.
								while (reader.Read()) {

										var s = new IF_PRESSA_LETTURA();
										// Timestamp is column 0 and is read without a null check,
										// unlike every other column below.
										s.Timestamp = reader.GetDateTime(0);
										s.Nome_programma = reader.IsDBNull(1) ? null : reader.GetString(1);
										s.MacchinaInMarcia = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2);
										s.MacchinaInPausa = reader.IsDBNull(3) ? (bool?)null : reader.GetBoolean(3);
										// GetInt16 expects these columns to be 16-bit integer
										// types in LETTURA.
										s.LunghezzaBalla = reader.IsDBNull(4) ? (short?)null : reader.GetInt16(4);
										s.BalleParziali = reader.IsDBNull(5) ? (short?)null : reader.GetInt16(5);
										s.BalleTotali = reader.IsDBNull(6) ? (short?)null : reader.GetInt16(6);
										s.Warning = reader.IsDBNull(7) ? (bool?)null : reader.GetBoolean(7);
										s.Alarm = reader.IsDBNull(8) ? (bool?)null : reader.GetBoolean(8);
										s.WatchdogSend = reader.IsDBNull(9) ? (bool?)null : reader.GetBoolean(9);
										s.MacchinaAccesaSecondi = reader.IsDBNull(10) ? (short?)null : reader.GetInt16(10);
										s.MacchinaAccesaMinuti = reader.IsDBNull(11) ? (short?)null : reader.GetInt16(11);
										s.MacchinaAccesaOre = reader.IsDBNull(12) ? (short?)null : reader.GetInt16(12);
										s.MacchinaInMarciaSecondi = reader.IsDBNull(13) ? (short?)null : reader.GetInt16(13);
										s.MacchinaInMarciaMinuti = reader.IsDBNull(14) ? (short?)null : reader.GetInt16(14);
										s.MacchinaInMarciaOre = reader.IsDBNull(15) ? (short?)null : reader.GetInt16(15);
										s.MacchinaInCicloSecondi = reader.IsDBNull(16) ? (short?)null : reader.GetInt16(16);
										s.MacchinaInCicloMinuti = reader.IsDBNull(17) ? (short?)null : reader.GetInt16(17);
										s.MacchinaInCicloOre = reader.IsDBNull(18) ? (short?)null : reader.GetInt16(18);
										s.MacchinaInAllarmeSecondi = reader.IsDBNull(19) ? (short?)null : reader.GetInt16(19);
										s.MacchinaInAllarmeMinuti = reader.IsDBNull(20) ? (short?)null : reader.GetInt16(20);
										s.MacchinaInAllarmeOre = reader.IsDBNull(21) ? (short?)null : reader.GetInt16(21);
										s.BalleProgramma3_ZENNERIA = reader.IsDBNull(22) ? (short?)null : reader.GetInt16(22);
										s.MacchinaLavoroSecondi_P3 = reader.IsDBNull(23) ? (short?)null : reader.GetInt16(23);
										s.MacchinaLavoroMinuti_P3 = reader.IsDBNull(24) ? (short?)null : reader.GetInt16(24);
										s.MacchinaLavoroOre_P3 = reader.IsDBNull(25) ? (short?)null : reader.GetInt16(25);

										inserts.Add(s);
								}


								// Call Close when done reading.
								reader.Close();
								command.Dispose();
								conn.Close();
								return inserts;

						} catch (Exception ex) {
								conn.Close();
								throw new Exception(ex.Message);
						}


				}




		}


		/// <summary>
		/// One LETTURA row as filled by GetReadings. Its properties are set by column position 0 to
		/// 25, not by name.
		/// </summary>
		public class IF_PRESSA_LETTURA
		{


				public string Nome_programma { get; set; }
				public bool? MacchinaInMarcia { get; set; }
				public bool? MacchinaInPausa { get; set; }
				public short? LunghezzaBalla { get; set; }
				public short? BalleParziali { get; set; }
				public short? BalleTotali { get; set; }
				public bool? Warning { get; set; }
				public bool? Alarm { get; set; }
				public bool? WatchdogSend { get; set; }
				public short? MacchinaAccesaSecondi { get; set; }
				public short? MacchinaAccesaMinuti { get; set; }
				public short? MacchinaAccesaOre { get; set; }
				public short? MacchinaInMarciaSecondi { get; set; }
				public short? MacchinaInMarciaMinuti { get; set; }
				public short? MacchinaInMarciaOre { get; set; }
				public short? MacchinaInCicloSecondi { get; set; }
				public short? MacchinaInCicloMinuti { get; set; }
				public short? MacchinaInCicloOre { get; set; }
				public short? MacchinaInAllarmeSecondi { get; set; }
				public short? MacchinaInAllarmeMinuti { get; set; }
				public short? MacchinaInAllarmeOre { get; set; }
				public short? BalleProgramma3_ZENNERIA { get; set; }
				public short? MacchinaLavoroSecondi_P3 { get; set; }
				public short? MacchinaLavoroMinuti_P3 { get; set; }
				public short? MacchinaLavoroOre_P3 { get; set; }
				/// <summary>
				/// Defaults to the time the object is created; GetReadings always overwrites it
				/// with the row's value.
				/// </summary>
				public DateTime Timestamp { get; set; } = DateTime.Now;


		}

		/// <summary>
		/// Mirrors one SCRITTURA row. A null property is sent as a database null for that
		/// column.
		/// </summary>
		public class IF_PRESSA_SCRITTURA
		{

				public bool? AbilitazioneMarciaDaEsterno { get; set; }
				public bool? AbilitazioneStopDaEsterno { get; set; }
				public bool? WatchdogReceive { get; set; }
				/// <summary>
				/// GetWritings reads these integer columns with GetInt32, so in SCRITTURA they must
				/// be 32-bit integers.
				/// </summary>
				public int? P3_PS_STRETTOIO1 { get; set; }
				public int? P3_PS_STRETTOIO2 { get; set; }
				public int? P3_LUNGH_BALLA { get; set; }
				public int? P3_GIRI_ANNOD { get; set; }

		}

}
