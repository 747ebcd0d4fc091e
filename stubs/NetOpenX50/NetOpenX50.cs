// Stand-in for Netsis's NetOpenX50 COM library, which is not to be had here and needs COM: only the
// members that src/IntegratorforNetsis.cs calls. A company is a SQLite file (Mono.Data.Sqlite),
// named by dbname, holding the tables and columns that the project's own SQL reads.
namespace NetOpenX50
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Mono.Data.Sqlite;

    public class Kernel
    {
        private readonly List<Sirket> openCompanies = new List<Sirket>();

        public string HashCode { get; set; }

        /// <summary>
        /// Every argument except dbName is ignored in this stub: no login is made with the users,
        /// passwords, token or branch, and open changes nothing. The library itself opens the
        /// company with those credentials; here the company is just the SQLite file named by
        /// dbName.
        /// </summary>
        public Sirket yeniSirketWithToken(TVTTipi vtTipi, string dbName, string dbUser, string dbPassword, string erpUser, string erpPassword, string token, int branch, bool open)
        {
            var sirket = new Sirket(dbName);
            openCompanies.Add(sirket);
            return sirket;
        }

        public FisAna yeniFis(Sirket sirket)
        {
            return new FisAna(sirket);
        }

        public NetRS yeniNetRS(Sirket sirket)
        {
            return new NetRS(sirket);
        }

        public void FreeNetsisLibrary()
        {
            foreach (var sirket in openCompanies)
                sirket.Connection.Close();
            openCompanies.Clear();
        }
    }

    public class Sirket
    {
        private const string Tables =
            "CREATE TABLE IF NOT EXISTS MUHMAS (MAS_FISNO TEXT, AY_KODU INTEGER, TARIH TEXT, MASACIK1 TEXT, MASACIK2 TEXT, GUID TEXT);" +
            "CREATE TABLE IF NOT EXISTS MUHFIS (FISNO TEXT, AY_KODU INTEGER, HS_KOD TEXT, BA TEXT, TUTAR REAL, ACIKLAMA TEXT, PROJE_KODU TEXT, REF_KODU TEXT);" +
            "CREATE TABLE IF NOT EXISTS MUHFISEK (MUHFISNO TEXT, MUHAY_KODU INTEGER, BELGE_NO TEXT, BELGE_TIPI TEXT);" +
            "CREATE TABLE IF NOT EXISTS PARAM (yedek11 TEXT);" +
            "INSERT INTO PARAM (yedek11) SELECT 'H' WHERE NOT EXISTS (SELECT 1 FROM PARAM);";

        internal readonly SqliteConnection Connection;

        internal Sirket(string dbName)
        {
            Connection = new SqliteConnection("Data Source=" + dbName);
            Connection.Open();
            Command(Tables).ExecuteNonQuery();
        }

        internal SqliteCommand Command(string sql, params object[] values)
        {
            var command = new SqliteCommand(sql, Connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }
    }

    public class FisAna
    {
        private readonly Sirket sirket;
        private readonly List<FisAnaDetay> details = new List<FisAnaDetay>();

        internal FisAna(Sirket sirket)
        {
            this.sirket = sirket;
        }

        public bool TransactSupport { get; set; }
        public int AyKodu { get; set; }
        public TFisType FisTip { get; set; }
        public string ACIK1 { get; set; }
        public string ACIK2 { get; set; }
        public DateTime Tarih { get; set; }
        public string Fisno { get; set; } = "";

        public FisAnaDetay detayYeni()
        {
            var detail = new FisAnaDetay();
            details.Add(detail);
            return detail;
        }

        /// <summary>
        /// Saves the voucher under the next free Fisno of its month and a new GUID.
        /// </summary>
        public void kayitYeni()
        {
            var last = sirket.Command("SELECT IFNULL(MAX(CAST(MAS_FISNO AS INTEGER)), 0) FROM MUHMAS WHERE AY_KODU = @p0", AyKodu).ExecuteScalar();
            Fisno = (Convert.ToInt64(last) + 1).ToString(CultureInfo.InvariantCulture);
            using (var transaction = sirket.Connection.BeginTransaction())
            {
                sirket.Command("INSERT INTO MUHMAS (MAS_FISNO, AY_KODU, TARIH, MASACIK1, MASACIK2, GUID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    Fisno, AyKodu, Tarih.ToString("yyyy-MM-dd"), ACIK1, ACIK2, Guid.NewGuid().ToString().ToUpperInvariant()).ExecuteNonQuery();
                foreach (var detail in details)
                {
                    sirket.Command("INSERT INTO MUHFIS (FISNO, AY_KODU, HS_KOD, BA, TUTAR, ACIKLAMA, PROJE_KODU, REF_KODU) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                        Fisno, AyKodu, detail.HesapKodu, detail.BorcAlacak == TFisAnaDetayType.fdtBorc ? "B" : "A", detail.Tutar, detail.Aciklama, detail.ProjeKodu, detail.RefKodu).ExecuteNonQuery();
                    foreach (var extra in detail.Extras)
                        sirket.Command("INSERT INTO MUHFISEK (MUHFISNO, MUHAY_KODU, BELGE_NO, BELGE_TIPI) VALUES (@p0, @p1, @p2, @p3)",
                            Fisno, AyKodu, extra.BelgeNo, extra.BelgeTipi).ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
    }

    public class FisAnaDetay
    {
        internal readonly List<FisAnaDetayEk> Extras = new List<FisAnaDetayEk>();

        public TFisAnaDetayType BorcAlacak { get; set; }
        public string HesapKodu { get; set; }
        public string Aciklama { get; set; }
        public double Tutar { get; set; }
        public string ProjeKodu { get; set; }
        public string RefKodu { get; set; }
        public DateTime EvrakTarihi { get; set; }

        public FisAnaDetayEk detayEkYeni()
        {
            var extra = new FisAnaDetayEk();
            Extras.Add(extra);
            return extra;
        }
    }

    public class FisAnaDetayEk
    {
        public string BelgeNo { get; set; }
        public string BelgeTipi { get; set; }
        public string Fisno { get; set; }
        public DateTime Tarih { get; set; }
    }

    /// <summary>
    /// A record set: Ac keeps the query's rows and stands on the first.
    /// </summary>
    public class NetRS
    {
        private readonly Sirket sirket;
        private readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int current;

        internal NetRS(Sirket sirket)
        {
            this.sirket = sirket;
        }

        public bool EOF { get { return current >= rows.Count; } }

        public bool Ac(string sql)
        {
            rows.Clear();
            using (var reader = sirket.Command(sql).ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.GetValue(i);
                    rows.Add(row);
                }
            }
            current = 0;
            return rows.Count > 0;
        }

        public void IlkK()
        {
            current = 0;
        }

        public void SonrakiK()
        {
            current++;
        }

        public Field FieldByName(string name)
        {
            return new Field(rows[current][name]);
        }

        public void Calistir(string sql)
        {
            sirket.Command(sql).ExecuteNonQuery();
        }
    }

    public class Field
    {
        private readonly object value;

        internal Field(object value)
        {
            this.value = value;
        }

        public string AsString { get { return Convert.ToString(value, CultureInfo.InvariantCulture); } }
    }
}
