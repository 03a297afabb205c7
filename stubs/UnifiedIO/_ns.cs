namespace UnifiedIO { class __a {} }
