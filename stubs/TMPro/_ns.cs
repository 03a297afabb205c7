namespace TMPro { class __a {} }
