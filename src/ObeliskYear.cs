/*
 * Builds text out of glyph prefabs from the numbers array. Indexes are 0–9 for digits, 10–35 for
 * A–Z, 36 for space, 37 for backslash, 38 for slash, 39 for colon and 40 for comma, so the array
 * needs at least 41 entries. ShadowText fills shadowTray with glyphs that only cast shadows.
 * Inscribe fills destinationTransform with visible glyphs in year_material and then shifts the row
 * to centre it. Both clear the previous children first.
 */
using UnityEngine;

public class ObeliskYear : MonoBehaviour
{
    /// <summary>
    /// Slot 18, the "I" glyph, also serves as the spacing unit between characters.
    /// </summary>
    public GameObject[] numbers;
    public Material year_material;
    public Transform destinationTransform;
    public Transform shadowTray;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void ShadowText(string wha)
    {

        //inscribe year with shadows
        string s = wha;

        // The tray is unrotated while glyphs are laid out along its local x axis.
        shadowTray.rotation = Quaternion.Euler(0, 0, 0);

        foreach (Transform child in shadowTray)
        {
            // Destroy takes effect at the end of the frame, so the old children still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }

        int i = 0;
        float xPos = 0;
        for (i = 0; i < s.Length; i++)
        {

            // ToUpper lets lowercase letters use the same glyphs. Any character outside the table
            // keeps j at -1 and is skipped without advancing xPos.
            string l = s[i].ToString().ToUpper();

            int j = -1;

            if (l == "0") { j = 0; }
            if (l == "1") { j = 1; }
            if (l == "2") { j = 2; }
            if (l == "3") { j = 3; }
            if (l == "4") { j = 4; }
            if (l == "5") { j = 5; }
            if (l == "6") { j = 6; }
            if (l == "7") { j = 7; }
            if (l == "8") { j = 8; }
            if (l == "9") { j = 9; }
            if (l == "A") { j = 10; }
            if (l == "B") { j = 11; }
            if (l == "C") { j = 12; }
            if (l == "D") { j = 13; }
            if (l == "E") { j = 14; }
            if (l == "F") { j = 15; }
            if (l == "G") { j = 16; }
            if (l == "H") { j = 17; }
            if (l == "I") { j = 18; }
            if (l == "J") { j = 19; }
            if (l == "K") { j = 20; }
            if (l == "L") { j = 21; }
            if (l == "M") { j = 22; }
            if (l == "N") { j = 23; }
            if (l == "O") { j = 24; }
            if (l == "P") { j = 25; }
            if (l == "Q") { j = 26; }
            if (l == "R") { j = 27; }
            if (l == "S") { j = 28; }
            if (l == "T") { j = 29; }
            if (l == "U") { j = 30; }
            if (l == "V") { j = 31; }
            if (l == "W") { j = 32; }
            if (l == "X") { j = 33; }
            if (l == "Y") { j = 34; }
            if (l == "Z") { j = 35; }
            if (l == " ") { j = 36; }
            if (l == @"\") { j = 37; }
            if (l == "/") { j = 38; }
            if (l == ":") { j = 39; }
            if (l == ",") { j = 40; }

            if (j != -1)
            {
                GameObject g = Instantiate(numbers[j], shadowTray);
                g.transform.localPosition = new Vector3(xPos, 0, 0);
                // Each glyph advances by its own world-space width plus half the width of "I". For
                // example, glyphs 1 wide with an "I" 0.5 wide step 1.25 apart.
                xPos += g.GetComponent<Renderer>().bounds.size.x;
                xPos += numbers[18].gameObject.GetComponent<Renderer>().bounds.size.x / 2;
                g.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }
            // These run on every character but set the same fixed values, laying the tray flat at
            // a set offset. For an empty string they never run.
            shadowTray.localPosition = new Vector3(-7.5f, 0.5f, -1.5f);
            shadowTray.localRotation = Quaternion.Euler(90, 0, 0);

        }

    }

    public void Inscribe(string wha)
    {

        string s = wha;

        // Unlike ShadowText, glyphs here are placed in world space at this object's position,
        // raised by its y scale, with identity rotation.
        destinationTransform.localRotation = Quaternion.Euler(0, 0, 0);

        foreach (Transform child in destinationTransform)
        {
            Destroy(child.gameObject);
        }

        int i = 0;
        float xPos = 0;
        for (i = 0; i < s.Length; i++)
        {

            string l = s[i].ToString().ToUpper();

            int j = -1;

            if (l == "0") { j = 0; }
            if (l == "1") { j = 1; }
            if (l == "2") { j = 2; }
            if (l == "3") { j = 3; }
            if (l == "4") { j = 4; }
            if (l == "5") { j = 5; }
            if (l == "6") { j = 6; }
            if (l == "7") { j = 7; }
            if (l == "8") { j = 8; }
            if (l == "9") { j = 9; }
            if (l == "A") { j = 10; }
            if (l == "B") { j = 11; }
            if (l == "C") { j = 12; }
            if (l == "D") { j = 13; }
            if (l == "E") { j = 14; }
            if (l == "F") { j = 15; }
            if (l == "G") { j = 16; }
            if (l == "H") { j = 17; }
            if (l == "I") { j = 18; }
            if (l == "J") { j = 19; }
            if (l == "K") { j = 20; }
            if (l == "L") { j = 21; }
            if (l == "M") { j = 22; }
            if (l == "N") { j = 23; }
            if (l == "O") { j = 24; }
            if (l == "P") { j = 25; }
            if (l == "Q") { j = 26; }
            if (l == "R") { j = 27; }
            if (l == "S") { j = 28; }
            if (l == "T") { j = 29; }
            if (l == "U") { j = 30; }
            if (l == "V") { j = 31; }
            if (l == "W") { j = 32; }
            if (l == "X") { j = 33; }
            if (l == "Y") { j = 34; }
            if (l == "Z") { j = 35; }
            if (l == " ") { j = 36; }
            if (l == @"\") { j = 37; }
            if (l == "/") { j = 38; }
            if (l == ":") { j = 39; }
            if (l == ",") { j = 40; }

            if (j != -1)
            {
                GameObject g = Instantiate(numbers[j], transform.position + new Vector3(xPos, transform.localScale.y, 0), Quaternion.identity, destinationTransform);
                xPos += g.GetComponent<Renderer>().bounds.size.x;
                // The gap here is a full "I" width, twice the shadow spacing.
                xPos += numbers[18].gameObject.GetComponent<Renderer>().bounds.size.x;
                g.GetComponent<MeshRenderer>().material = year_material;
            }
        }
        // Example: "1984" with glyphs 1 wide and an "I" 0.5 wide gives xPos = 4 × 1.5 = 6, so the
        // shift is -3 + 0.5 = -2.5. The shift is added to the current position, so repeated calls
        // accumulate.
        destinationTransform.localPosition += new Vector3(xPos * -0.5f + numbers[18].gameObject.GetComponent<Renderer>().bounds.size.x, 0, 0);
    }
}
