/*
 * A plain data holder with two public string fields.
 */
using UnityEngine;

namespace SOLBENIX
{
  public class DataSource {
    public string solbenix_action;
    public string referencing_solbenix_product;
  }
}
