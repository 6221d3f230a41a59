/*
 * Per-request options; useAuthToken defaults to false.
 */
namespace SOLBENIX {
  public class HttpOptions {
    public bool useAuthToken = false;
  }
}
