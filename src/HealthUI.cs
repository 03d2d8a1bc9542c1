using UnityEngine;

/// <summary>
/// The HUD's hearts, this object's children: one shows per 40 health, rounded up.
/// </summary>
public class HealthUI : MonoBehaviour
{
    public void UpdateHearts(float health)
    {
        int hearts = Mathf.CeilToInt(health / 40);
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < hearts);
    }
}
