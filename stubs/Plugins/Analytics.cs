// Stand-in for the Google Analytics for Unity plug-in (no analytics service here): hits are only logged.
using System.Globalization;

public class GoogleAnalyticsV4 : UnityEngine.MonoBehaviour
{
    public void StartSession() { UnityEngine.Debug.Log("Analytics: session started"); }

    public void LogEvent(EventHitBuilder builder)
    {
        UnityEngine.Debug.Log($"Analytics: event {builder.GetEventCategory()} / {builder.GetEventAction()}");
    }

    public void LogTransaction(TransactionHitBuilder b)
    {
        UnityEngine.Debug.Log(string.Format(CultureInfo.InvariantCulture,
            "Analytics: transaction {0} revenue {1} tax {2} shipping {3} {4} ({5})",
            b.GetTransactionID(), b.GetRevenue(), b.GetTax(), b.GetShipping(), b.GetCurrencyCode(), b.GetAffiliation()));
    }
}

/// <summary>
/// This builder keeps only a category and an action; the Google Analytics plug-in's EventHitBuilder
/// also takes an event label and value.
/// </summary>
public class EventHitBuilder
{
    string category, action;
    public EventHitBuilder SetEventCategory(string value) { category = value; return this; }
    public EventHitBuilder SetEventAction(string value) { action = value; return this; }
    public string GetEventCategory() => category;
    public string GetEventAction() => action;
}

public class TransactionHitBuilder
{
    string affiliation, transactionID, currencyCode;
    double revenue, tax, shipping;
    public TransactionHitBuilder SetAffiliation(string value) { affiliation = value; return this; }
    public TransactionHitBuilder SetRevenue(double value) { revenue = value; return this; }
    public TransactionHitBuilder SetTax(double value) { tax = value; return this; }
    public TransactionHitBuilder SetTransactionID(string value) { transactionID = value; return this; }
    public TransactionHitBuilder SetShipping(double value) { shipping = value; return this; }
    public TransactionHitBuilder SetCurrencyCode(string value) { currencyCode = value; return this; }
    public string GetAffiliation() => affiliation;
    public double GetRevenue() => revenue;
    public double GetTax() => tax;
    public string GetTransactionID() => transactionID;
    public double GetShipping() => shipping;
    public string GetCurrencyCode() => currencyCode;
}
