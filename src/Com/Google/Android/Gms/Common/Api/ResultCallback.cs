namespace Com.Google.Android.Gms.Common.Api {

//
// A ResultCallback is called when a final Result for a com.google.android.gms.common.api.PendingResult is ready.
public interface ResultCallback<R> where R:Result {

	/// <summary>
	/// R is constrained to Result, so every delivered payload carries a status.
	/// </summary>
	void onResult(R arg_Result_1);
}

}
