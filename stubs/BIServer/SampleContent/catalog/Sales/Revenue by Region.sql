SELECT "Sales"."Region" s_1, "Sales"."Year" s_2, "Sales"."Revenue" s_3, "Sales"."Units" s_4 FROM "Sales"
