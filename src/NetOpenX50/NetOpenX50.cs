/*
 * Three enums mirror values of a COM library: journal line side, voucher kind and database type.
 * The Guid and TypeIdentifier attributes let the runtime treat each enum as equivalent to the
 * library's type with the same scope GUID and full name.
 */
namespace NetOpenX50
{
    using System.Runtime.InteropServices;

    [Guid("1580CE08-DA57-41A6-980B-D4D8A7F76CE2")]
    [TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TFisAnaDetayType")]
    public enum TFisAnaDetayType
    {
        /// <summary>
        /// Members have no explicit values, so they take 0, 1, … by position; reordering or
        /// removing any member changes the numbers passed across COM.
        /// </summary>
        fdtBorc,
        fdtAlacak
    }

    [Guid("2A655CE0-45DA-4039-8270-3435D12A68F8")]
    [TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TFisType")]
    public enum TFisType
    {
        ftMahsup,
        ftTahsil,
        ftTediye,
        ftAcilisFisi,
        ftKapanisFisi
    }

    [Guid("FAFD95A7-4246-4D15-B94B-28CB22D89895")]
    [TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TVTTipi")]
    public enum TVTTipi
    {
        /// <summary>
        /// vtReserved holds position 1, which keeps vtOracle at 2 and vtAS400 at 3.
        /// </summary>
        vtMSSQL,
        vtReserved,
        vtOracle,
        vtAS400
    }
}
